/*
 * Builds a hashtable of new-user attributes for an analytics event and adds it to the GA queue.
 * Each of the three NewUser overloads forwards to CreateNewUser and passes null for every field it
 * does not take. An argument becomes an entry only when it is supplied, keyed by the server field
 * name from GA_ServerFieldTypes.Fields. If nothing is supplied, a warning is logged and no event
 * is queued.
 */
using System.Collections;

public class GA_User
{
    /// <summary>
    /// Only Male and Female produce a gender entry; Unknown sends nothing.
    /// </summary>
    public enum Gender
    {
        Unknown = 0,
        Male = 1,
        Female = 2,
    }
	#region Constructor
    /// <summary>
    /// Sends only gender, birth year and friend count.
    /// </summary>
    public void NewUser(Gender gender, int? birth_year, int? friend_count)
	{
        CreateNewUser(gender, birth_year, friend_count, null, null, null, null, null, null, null, null, null, null, null, null, null, null);
	}

    /// <summary>
    /// Adds device and platform identifiers to the basic fields.
    /// </summary>
    public void NewUser(Gender gender, int? birth_year, int? friend_count, string ios_id, string android_id, string platform, string device, string os, string osVersion, string sdk)
    {
        CreateNewUser(gender, birth_year, friend_count, ios_id, android_id, platform, device, os, osVersion, sdk, null, null, null, null, null, null, null);
    }
	
    /// <summary>
    /// Covers every field, including install attribution and the Facebook ID.
    /// </summary>
    public void NewUser(Gender gender, int? birth_year, int? friend_count, string ios_id, string android_id,
        string platform, string device, string os, string osVersion, string sdk, string installPublisher, string installSite,
        string installCampaign, string installAdgroup, string installAd, string installKeyword, string facebookID)
    {
        CreateNewUser(gender, birth_year, friend_count, ios_id, android_id, platform, device, os, osVersion, sdk, installPublisher,
            installSite, installCampaign, installAdgroup, installAd, installKeyword, facebookID);
    }
	#endregion

	#region Private Methods
    /// <summary>
    /// Each supplied argument adds exactly one entry under its own field type, in the order below.
    /// </summary>
    private void CreateNewUser(Gender gender, int? birth_year, int? friend_count, string ios_id, string android_id,
        string platform, string device, string os, string osVersion, string sdk, string installPublisher, string installSite,
        string installCampaign, string installAdgroup, string installAd, string installKeyword, string facebookID)
	{
		Hashtable table = new Hashtable();

		// Add New User values
		if (gender == Gender.Male)
			table.Add(GA_ServerFieldTypes.Fields[GA_ServerFieldTypes.FieldType.Gender], 'M');
		else if (gender == Gender.Female)
			table.Add(GA_ServerFieldTypes.Fields[GA_ServerFieldTypes.FieldType.Gender], 'F');

        // A birth year of 0 counts as absent, like null; 1990 is sent as the string "1990".
        if (birth_year.HasValue && birth_year.Value != 0)
            table.Add(GA_ServerFieldTypes.Fields[GA_ServerFieldTypes.FieldType.Birth_year], birth_year.ToString());

        // Unlike birth year, a friend count of 0 is still sent.
        if (friend_count.HasValue)
            table.Add(GA_ServerFieldTypes.Fields[GA_ServerFieldTypes.FieldType.Friend_Count], friend_count.ToString());

        // Only null is skipped here and below, so empty strings are still added.
        if (ios_id != null)
            table.Add(GA_ServerFieldTypes.Fields[GA_ServerFieldTypes.FieldType.Ios_id], ios_id);

        if (android_id != null)
            table.Add(GA_ServerFieldTypes.Fields[GA_ServerFieldTypes.FieldType.Android_id], android_id);

        if (platform != null)
            table.Add(GA_ServerFieldTypes.Fields[GA_ServerFieldTypes.FieldType.Platform], platform);

        if (device != null)
            table.Add(GA_ServerFieldTypes.Fields[GA_ServerFieldTypes.FieldType.Device], device);

        if (os != null)
            table.Add(GA_ServerFieldTypes.Fields[GA_ServerFieldTypes.FieldType.Os], os);

        if (osVersion != null)
            table.Add(GA_ServerFieldTypes.Fields[GA_ServerFieldTypes.FieldType.OsVersion], osVersion);

        if (sdk != null)
            table.Add(GA_ServerFieldTypes.Fields[GA_ServerFieldTypes.FieldType.Sdk], sdk);

        if (installPublisher != null)
            table.Add(GA_ServerFieldTypes.Fields[GA_ServerFieldTypes.FieldType.InstallPublisher], installPublisher);

        if (installSite != null)
            table.Add(GA_ServerFieldTypes.Fields[GA_ServerFieldTypes.FieldType.InstallSite], installSite);

        if (installCampaign != null)
            table.Add(GA_ServerFieldTypes.Fields[GA_ServerFieldTypes.FieldType.InstallCampaign], installCampaign);

        if (installAdgroup != null)
            table.Add(GA_ServerFieldTypes.Fields[GA_ServerFieldTypes.FieldType.InstallAdgroup], installAdgroup);

        if (installAd != null)
            table.Add(GA_ServerFieldTypes.Fields[GA_ServerFieldTypes.FieldType.InstallAd], installAd);

        if (installKeyword != null)
            table.Add(GA_ServerFieldTypes.Fields[GA_ServerFieldTypes.FieldType.InstallKeyword], installKeyword);

        if (facebookID != null)
            table.Add(GA_ServerFieldTypes.Fields[GA_ServerFieldTypes.FieldType.FacebookID], facebookID);

        // Example: NewUser(Gender.Unknown, null, null) leaves the table empty, so it only logs
        // this warning.
        if (table.Count == 0)
		{
			GA.LogWarning("GA: No data to send with NewUser event; event will not be added to queue");
			return;
		}

		GA_Queue.AddItem(table, GA_Submit.CategoryType.GA_User, false);
	}
	#endregion
}
