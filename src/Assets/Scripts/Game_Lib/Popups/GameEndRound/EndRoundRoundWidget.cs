/*
 * Draws one round box of the end-of-round header: a negative, zero or positive diffRound picks the
 * past, current or coming look, with a check for played rounds and a clock for later ones.
 */
using TaldaRio;

public class EndRoundRoundWidget: Node {
	public void Init(int diffRound, int numPlayers, bool pairs) {
		GetComponent<tk2dSprite>().SetSprite(diffRound < 0 ? "Caja_ronda_anterior" : (diffRound == 0 ? "Caja_ronda_actual" : "Caja_ronda_pro\u0081xima"));
		GetChildSprite("SpriteCheck").gameObject.SetActive(diffRound <= 0);
		GetChildSprite("SpriteClock").gameObject.SetActive(diffRound > 0);

        for (int i = 1; i <= 3; i++) {
            tk2dSprite sprite_separation = GetChildSprite("SpriteSeparation" + i);
			// Separator i shows only in non-pairs games when i is below numPlayers, so four
			// players show all three.
			sprite_separation.gameObject.SetActive(i < numPlayers && !pairs);
            sprite_separation.SetSprite(diffRound == 0 ? "puntos_fondo-blanco" : "puntos_fondo-azul");
        }
	}
}
