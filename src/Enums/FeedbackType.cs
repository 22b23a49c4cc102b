namespace Common.Enums
{
	/// <summary>
	/// Members are lowercase, so ToString gives "bug", "meeting" or "feedback"; renaming changes
	/// that text.
	/// </summary>
	public enum FeedbackType
	{
		/// <summary>
		/// Feedback about bugs
		/// </summary>
		bug,

		/// <summary>
		/// Feedback about meetings
		/// </summary>
		meeting,

		/// <summary>
		/// Any kind of feedback
		/// </summary>
		feedback
	} 
}
