/*
 * Die button that shows a numbered face sprite and switches between the static face and a roll
 * animation. OnStart calls Init to find the child objects, and most public methods call Init again
 * if the face object is still missing, so they work before the Button has started. RollDice hides
 * the face and plays the animation; UnrollDice shows the face again, tilts the die by a random
 * angle and clears the rolling flag.
 */
using UnityEngine;
using TaldaRio;
using Random = UnityEngine.Random;


public class ParchisDice : Button
{
	public enum DiceState {
		DISABLED = 0,
		SELECTED,
		NORMAL
	}	

	public int DiceValue { get; private set; }
	
	private tk2dSprite diceDots;
	private GameObject diceNormal;
	private GameObject diceAnims;
	private float rollRotation;
	private bool rolling = false;
	
	protected override void OnStart()
	{
		base.OnStart();
		Init();
	}
	
	// PRIVATE -------------------------------------------------------- //
	private void Init(){
		diceDots	= GetChildSprite("dice_val");
		diceNormal  = GetChildTransform("dice_bg").gameObject;
		diceNormal.SetActive(true);
		// The roll animation child is optional; when it is absent, diceAnims stays null and the
		// roll methods skip it.
		if(GetChildTransform("dice_roll_anim")){
			diceAnims	= GetChildTransform("dice_roll_anim").gameObject;
			diceAnims.SetActive(false);
		}
	}
	
	// PUBLIC --------------------------------------------------------- //
	
	public void SetDiceValue(int value)
	{
		if(!diceNormal)
			Init();
		
		DiceValue = value;
		// The value is stored even without a dots sprite; with one, 3 selects the sprite
		// "number-3".
		if(diceDots == null)
			return;

		diceDots.SetSprite("number-"+DiceValue);
	}
	
	public void RollDice()
	{
		rolling = true;
		if(!diceNormal)
			Init();
		
		diceNormal.SetActive(false);
		if(diceAnims){
			diceAnims.SetActive(true);
			diceAnims.GetComponent<tk2dSpriteAnimator>().PlayFromFrame("roll_dice", 1);
		}
		PersistentSingleton<AudioManager>.GetInstance().PlaySound("roll-dice");
	}
	
	public void UnrollDice()
	{
		if(!diceNormal)
			Init();
		
		diceNormal.SetActive(true);
		// Random.value lies in 0 to 1, so the tilt ranges from -10 to 10 degrees; for example,
		// 0.25 gives -5.
		rollRotation = -10 + Random.value * 20;
		transform.localRotation = Quaternion.AngleAxis(rollRotation, Vector3.forward);
		if(diceAnims){
			diceAnims.GetComponent<tk2dSpriteAnimator>().StopAndResetFrame();
			diceAnims.SetActive(false);
		}
		rolling = false;
	}

	public bool IsRolling()
	{
		return rolling;
	}

	public void PreRoll()
	{
		// Unlike the other methods, this one expects Init to have run and the roll animation child
		// to exist; it leaves the animation stopped on frame 0.
		diceNormal.SetActive(false);
		diceAnims.SetActive(true);
		diceAnims.GetComponent<tk2dSpriteAnimator>().Stop();
		diceAnims.GetComponent<tk2dSpriteAnimator>().SetFrame(0);;
	}

	public void SetDiceState(DiceState diceState)
	{
		if(!diceNormal)
			Init();

		// Selected enlarges the face to 1.2, any other state shrinks it to 0.9; only the disabled
		// state tints face and dots grey.
		diceNormal.transform.localScale = (diceState == DiceState.SELECTED) ? 1.2f * Vector3.one : 0.9f * Vector3.one;

		Color disabledColor = new Color(0.66f, 0.66f, 0.66f, 1.0f);
		diceNormal.GetComponent<tk2dSprite>().color = (diceState == DiceState.DISABLED) ? disabledColor : Color.white;
		diceDots.GetComponent<tk2dSprite>().color = (diceState == DiceState.DISABLED) ? disabledColor : Color.white;
	}
}
