// Stand-in for tk2dTextMesh (2D Toolkit): holds its text, colour and scale; nothing is drawn.
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour
{
	[SerializeField] string _text = "";
	[SerializeField] Color _color = Color.white;
	[SerializeField] Vector3 _scale = Vector3.one;
	[SerializeField] int _maxChars = 16;

	public string text { get { return _text; } set { _text = value ?? ""; } }
	public Color color { get { return _color; } set { _color = value; } }
	public Vector3 scale { get { return _scale; } set { _scale = value; } }
	public int maxChars { get { return _maxChars; } set { _maxChars = value; } }
	public void Commit() { }
}
