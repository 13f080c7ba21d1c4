/// <summary>
/// Immutable record of one score gain (points, blobs, source, popup text), summed by GameSession's
/// totals.
/// </summary>
public class ScoreObject
{
	public ScoreObject (int score, int blobs, ScoreFrom from, string text = "")
	{
		Score = score;
		Blobs = blobs;
		From = from;
		ScoreText = text;
	}
	
	public int Score{ get; private set; }
	
	public int Blobs{ get; private set; }
	
	public ScoreFrom From { get; private set; }
	
	public string ScoreText { get; private set; }
}
