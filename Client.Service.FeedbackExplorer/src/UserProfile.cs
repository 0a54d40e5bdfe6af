/*
 * Holds a user's profile fields in memory and copies them to and from the shared LiveHelp registry
 * key, one named value per field. LoadFromRegistry overwrites all eight fields, passing null as
 * the default for each read, and WriteToRegistry stores the current fields under the same names.
 * ServiceClient reads the fields when it starts a user activation.
 */
namespace Client.Service.FeedbackExplorer
{
	using System;

	using B3.CoreKit;

	public class UserProfile : Controller
	{
		/// <summary>
		/// ServiceClient.TryStartActivateUser sends every field except this one.
		/// </summary>
		private string mGuid;
		private string mEmail;
		private string mUserName;
		private string mFirstName;
		private string mLastName;
		private string mGender;
		private string mCountry;
		private string mPostalCode;

		public string Country {
			get { return mCountry; }
			set { mCountry = value; }
		}

		public string Guid
		{
			get { return mGuid; }
			set { mGuid = value; }
		}

		public string Email
		{
			get { return mEmail; }
			set { mEmail = value; }
		}
		
		public string FirstName {
			get { return mFirstName; }
			set { mFirstName = value; }
		}

		public string Gender {
			get { return mGender; }
			set { mGender = value; }
		}

		public string LastName {
			get { return mLastName; }
			set { mLastName = value; }
		}

		public string PostalCode {
			get { return mPostalCode; }
			set { mPostalCode = value; }
		}

		public string UserName {
			get { return mUserName; }
			set { mUserName = value; }
		}

		public UserProfile()
		{
		}

		public void LoadFromRegistry()
		{
			// The using block disposes the registry handle once all eight reads are done.
			using (Registry registry = new Registry(Registry.SharedTorbeTra, @"LiveHelp"))
			{
				mGuid = registry.GetString("Guid", null);
				// The value names here must match those in WriteToRegistry, including the capital
				// M in "EMail".
				mEmail = registry.GetString("EMail", null);
				mUserName = registry.GetString("UserName", null);
				mFirstName = registry.GetString("FirstName", null);
				mLastName = registry.GetString("LastName", null);
				mCountry = registry.GetString("Country", null);
				mPostalCode = registry.GetString("PostalCode", null);
				mGender = registry.GetString("Gender", null);
			}
		}

		public void WriteToRegistry()
		{
			using (Registry registry = new Registry(Registry.SharedTorbeTra, @"LiveHelp"))
			{
				registry.Set("Guid", mGuid);
				registry.Set("EMail", mEmail);
				registry.Set("UserName", mUserName);
				registry.Set("FirstName", mFirstName);
				registry.Set("LastName", mLastName);
				registry.Set("Country", mCountry);
				registry.Set("PostalCode", mPostalCode);
				registry.Set("Gender", mGender);
			}
		}
	}
}
