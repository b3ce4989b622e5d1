/*
 * Masks listed words in text. Start rebuilds the word list with one built-in word, and Handle
 * appends the words from a semicolon-separated web response.
 */
using System;
using System.Collections;
using UnityEngine;

public class ProfanityScript : MonoBehaviour
{
    private static ArrayList pBadWords = new ArrayList();

    private void Start()
    {
        pBadWords = new ArrayList();
        GetWords();
        pBadWords.Add("Arse");
    }

    private void GetWords()
    {
        var frm = new WWWForm();
        frm.AddField("action", "profanity");
    }

    private IEnumerator Handle(WWW nWWW)
    {
        yield return nWWW;
        var vRude = nWWW.text.Split(new[] {';'});
        var i = 0;
        while (i <= vRude.Length - 1)
        {
            pBadWords.Add(vRude[i]);
            i++;
        }
        nWWW.Dispose();
    }

    /// <summary>
    /// Returns a lowercased copy that masks the first occurrence of each word with the same number
    /// of asterisks: "You Arse" gives "you ****". An empty word matches at index 0 and changes
    /// nothing.
    /// </summary>
    public static string CleanRudeness(string nText)
    {
        var str = nText.ToLower();
        for (var i = 0; i <= pBadWords.Count - 1; i++)
        {
            var str2 = ((string)pBadWords[i]).ToLower();
            if (str.IndexOf(str2) >= 0)
            {
                var startIndex = str.IndexOf(str2);
                str = str.Remove(startIndex, str2.Length);
                var value = string.Empty;
                for (var j = 0; j <= str2.Length - 1; j++)
                {
                    value += "*";
                }
                str = str.Insert(startIndex, value);
            }
        }
        return str;
    }
}
