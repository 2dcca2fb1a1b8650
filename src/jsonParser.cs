using System.Collections;
using LitJson;

public class jsonParser : UnityEngine.MonoBehaviour {

    private string url = "http://promote.example/versionapi?key=API_KEY_PLACEHOLDER&device=ipad&app=APP_ID_PLACEHOLDER";

   
    private IEnumerator Start()
    {
        UnityEngine.WWW www = new UnityEngine.WWW(url);
        yield return www;

        // On a request error nothing is logged.
        if (www.error == null)
        {
            string status = GetValue(www.text, "status");
            UnityEngine.Debug.Log(status);
        }
    }

    /// <summary>
    /// Returns the token right after the first token whose value equals propertyName, whether that
    /// token is a key or a value. The result is empty if there is no match; a number or boolean
    /// comes back as its text.
    /// </summary>
    private string GetValue(string json, string propertyName)
    {
        int found = 0;
        string Value = string.Empty;
        JsonReader reader = new JsonReader(json);

        while (reader.Read())
        {
            // found is 1 only on the read after the match, so this takes the very next token.
            if (found == 1)
            {
                Value = System.Convert.ToString(reader.Value);
                break;
            }

            if (reader.Value as string == propertyName)
                found++;
        }

        return Value;
    }

    private void Update()
    {
    }
}
