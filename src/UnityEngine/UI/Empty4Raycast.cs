namespace UnityEngine.UI
{
	/// <summary>
	/// Empty UI
	/// Used for raycaster but not generate geom
	/// </summary>

	public class Empty4Raycast : MaskableGraphic
	{
		/// <summary>
		/// Draws no geometry but still receives UI raycasts, so an invisible area can block or
		/// catch touches.
		/// </summary>
		protected Empty4Raycast()
		{
			useLegacyMeshGeneration = false;
		}

		protected override void OnPopulateMesh(VertexHelper toFill)
		{
			toFill.Clear();
		}

	}
}
