/*
 * Turns comment status values into display names and builds a prebuilt dialog item list of the
 * statuses a user can pick.
 */
namespace Client.Service.FeedbackExplorer
{
	using B3.AppKit;

	public class Comment
	{
		public Comment()
		{
		}

		/// <summary>
		/// Prebuilt DialogItems for use in setting status
		/// </summary>
		static public DialogItemList GetStatusDialogItems()
		{
			// Only three statuses are offered; Discard is left out of the list.
			DialogItemList items = new DialogItemList();
			items.Add(CommentStatus.Accepted, GetStatusName(CommentStatus.Accepted));
			items.Add(CommentStatus.NeedsReview, GetStatusName(CommentStatus.NeedsReview));
			items.Add(CommentStatus.Hidden, GetStatusName(CommentStatus.Hidden));
			return items;
		}

		static public string GetStatusName(CommentStatus status)
		{
			switch (status)
			{
				case CommentStatus.Accepted:
					return "Accepted";
				case CommentStatus.NeedsReview:
					return "Pending Review";
				case CommentStatus.Hidden:
					return "Hidden";
			}
			// Discard, or any number cast to the enum outside the named values, gets null.
			return null;
		}

		public enum CommentStatus 
		{
			/// <summary>
			/// Values run 0 to 3 in declared order, and ServiceClient sends them to the service as
			/// a byte.
			/// </summary>
			Accepted = 0, 
			NeedsReview, 
			Hidden, 
			Discard 
		};
	}
}
