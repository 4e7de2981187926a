using UnityEngine;

public static class TrackData
{
	public static int TrackWidthInTiles = 8;
	/// <summary>
	/// Integer halving, so 8 tiles give 4.
	/// </summary>
	public static int HalfTrackWidthInTiles = (int)(TrackWidthInTiles / 2.0f);
	/// <summary>
	/// Section length is measured in tiles along the track, with each tile followed by one
	/// separation gap.
	/// </summary>
	public static int TrackLengthInTiles = 24;						/// <summary>
	/// The proportion of the X size of the track tile that is separating neighbour tiles.
	/// </summary>
	public static float TileSeparationProportion = 0.1f;

	/// <summary>
	/// Reference to the track tile that will be used to determine the track's
	/// width.
	/// </summary>
	/// <returns>The track's width.</returns>
	/// <param name="trackTile">The track tile.</param>
	public static float CalculateTrackSectionWidth(GameObject trackTile)
	{
		// The tile must carry a BoxCollider; its x size is used for tile size in both directions.
		float widthOfTrackTile = (trackTile.GetComponent<Collider>() as BoxCollider).size.x;
		float widthOfSeparation = widthOfTrackTile * TileSeparationProportion;

		// There are n tiles but only n - 1 gaps across the width; for example, 8 tiles of size 1
		// give 8 + 7 * 0.1 = 8.7.
		return TrackData.TrackWidthInTiles * widthOfTrackTile +
			(TrackData.TrackWidthInTiles - 1) * widthOfSeparation;
	}

	/// <summary>
	/// Reference to the track tile that will be used to determine the track's
	/// length.
	/// </summary>
	/// <returns>The track's length.</returns>
	/// <param name="trackTile">The track tile.</param>
	public static float CalculateTrackSectionLength(GameObject trackTile)
	{
		float widthOfTrackTile = (trackTile.GetComponent<Collider>() as BoxCollider).size.x; 
		float widthOfSeparation = widthOfTrackTile * TileSeparationProportion;
		
		// Along the length every tile is counted with a gap, plus the comparison delta; for
		// example, 24 * 1.1 + 0.001 = 26.401.
		return TrackData.TrackLengthInTiles * (widthOfTrackTile + widthOfSeparation) + TrackLengthComparisionDelta;
	}

	public static int NumControlPoints = 11;
	public static int SplineGranularity = 4;
	/// <summary>
	/// The comparision delta is used int he event that we are checking for lengths on the track switches.
	/// This is due to us being unable to get the exact track length because the points are adaptive and
	/// may have changes in lengths below the screens resolution.
	/// 
	/// What this does is set our comparision to within this margin to essentially make it "equal."
	/// </summary>
	public static float TrackLengthComparisionDelta = 0.001f;
}
