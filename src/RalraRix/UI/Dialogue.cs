namespace RalraRix.UI
{
	/// <summary>
	/// A single line of dialogue
	/// </summary>
	public class Dialogue
	{
		/// <summary>
		/// Every field starts as an empty string, so none is null on a new line.
		/// </summary>
		public string SpeakerName = string.Empty;
		public string DialogueText = string.Empty;
		public string AvatarID = string.Empty;
	}
}
