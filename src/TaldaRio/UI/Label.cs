namespace TaldaRio
{
	/// <summary>
	/// The PlatformSpace label: a text mesh.
	/// </summary>
	public class Label : tk2dTextMesh
	{
	}
}
