// Stand-in for the GameAnalytics Unity SDK's GA (SettingsGA, API.Design, LogWarning), GA_Settings,
// GA_Design, GA_Queue, GA_Submit and GA_ServerFieldTypes: keys, user id and warnings are kept, and events
// are put on a queue that a test reads; nothing is sent anywhere. Not GameAnalytics.
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class GA
{
    public static readonly GA_Settings SettingsGA = new GA_Settings();
    /// <summary>Not GameAnalytics API: the warnings logged, for a test to read.</summary>
    public static readonly List<string> Warnings = new List<string>();

    static GA() { EngineHost.Resetting += Reset; }

    public static class API
    {
        public static readonly GA_Design Design = new GA_Design();
    }

    public static void LogWarning(object message)
    {
        Warnings.Add(message == null ? "Null" : message.ToString());
        Debug.LogWarning(message);
    }

    static void Reset()
    {
        Warnings.Clear();
        SettingsGA.GameKey = SettingsGA.SecretKey = SettingsGA.CustomUserID = null;
        GA_Queue.Items.Clear();
    }
}

public class GA_Settings
{
    public string GameKey, SecretKey;
    /// <summary>The user id stamped on events queued from now on; null until set.</summary>
    public string CustomUserID;

    public void SetKeys(string gameKey, string secretKey)
    {
        if (string.IsNullOrEmpty(gameKey) || string.IsNullOrEmpty(secretKey))
            GA.LogWarning("GA: SetKeys was given an empty game key or secret key");
        GameKey = gameKey;
        SecretKey = secretKey;
    }

    public void SetCustomUserID(string customID)
    {
        if (string.IsNullOrEmpty(customID)) { GA.LogWarning("GA: SetCustomUserID was given an empty id; ignored"); return; }
        CustomUserID = customID;
    }
}

public class GA_Design
{
    public void NewEvent(string eventName) { Add(eventName, null, null); }
    public void NewEvent(string eventName, float value, Vector3 position) { Add(eventName, value, position); }

    static void Add(string eventName, float? value, Vector3? position)
    {
        if (string.IsNullOrEmpty(eventName)) { GA.LogWarning("GA: design event without a name; not queued"); return; }
        Hashtable table = new Hashtable();
        table[GA_ServerFieldTypes.Fields[GA_ServerFieldTypes.FieldType.EventID]] = eventName;
        table[GA_ServerFieldTypes.Fields[GA_ServerFieldTypes.FieldType.Area]] = Application.loadedLevelName;
        if (value.HasValue) table[GA_ServerFieldTypes.Fields[GA_ServerFieldTypes.FieldType.Value]] = value.Value;
        if (position.HasValue)
        {
            table[GA_ServerFieldTypes.Fields[GA_ServerFieldTypes.FieldType.X]] = position.Value.x;
            table[GA_ServerFieldTypes.Fields[GA_ServerFieldTypes.FieldType.Y]] = position.Value.y;
            table[GA_ServerFieldTypes.Fields[GA_ServerFieldTypes.FieldType.Z]] = position.Value.z;
        }
        GA_Queue.AddItem(table, GA_Submit.CategoryType.GA_Event, false);
    }
}

public class GA_Submit
{
    public enum CategoryType { GA_Event, GA_User }
}

public static class GA_Queue
{
    public class Item
    {
        public Hashtable Parameters;
        public GA_Submit.CategoryType Type;
        public bool Stack;
        /// <summary>GA.SettingsGA.CustomUserID when the item was queued.</summary>
        public string UserID;
    }

    /// <summary>The queued items, oldest first (nothing submits them here).</summary>
    public static readonly List<Item> Items = new List<Item>();

    public static void AddItem(Hashtable parameters, GA_Submit.CategoryType type, bool stack)
    {
        Items.Add(new Item { Parameters = parameters, Type = type, Stack = stack, UserID = GA.SettingsGA.CustomUserID });
    }
}

public static class GA_ServerFieldTypes
{
    public enum FieldType
    {
        EventID, Area, Value, X, Y, Z,
        Gender, Birth_year, Friend_Count, Ios_id, Android_id, Platform, Device, Os, OsVersion, Sdk,
        InstallPublisher, InstallSite, InstallCampaign, InstallAdgroup, InstallAd, InstallKeyword, FacebookID
    }

    /// <summary>The key each field is sent under: its name in snake case ("OsVersion" -> "os_version").</summary>
    public static readonly Dictionary<FieldType, string> Fields = MakeFields();

    static Dictionary<FieldType, string> MakeFields()
    {
        var fields = new Dictionary<FieldType, string>();
        foreach (FieldType f in System.Enum.GetValues(typeof(FieldType)))
        {
            string name = f.ToString();
            StringBuilder key = new StringBuilder();
            for (int i = 0; i < name.Length; i++)
            {
                if (i > 0 && char.IsUpper(name[i]) && char.IsLower(name[i - 1])) key.Append('_');
                key.Append(char.ToLowerInvariant(name[i]));
            }
            fields[f] = key.ToString();
        }
        return fields;
    }
}
