/*
 * A singleton that applies a one-to-one character substitution. Each character of alphaString maps
 * to the character at the same position in encodestring, and decoding uses the reverse map.
 * Initialise builds both dictionaries once. Encode and Decode call it on demand, so they work even
 * before Start has run. When encoding, characters outside alphaString, such as uppercase letters
 * and punctuation, pass through unchanged.
 */
using System.Collections.Generic;
using UnityEngine;

public class EncodeManager : Singleton<EncodeManager>
{
    bool ready = false;
    string alphaString = "abcdefghijklmnopqrstuvwxyz1234567890";
    string encodestring = "1jQ3yY94GBb8rw7oPL6fsuv5FUSAcWg2eDdT";

    Dictionary<char, char> encodeDictionary = new Dictionary<char, char>();
    Dictionary<char, char> decodeDictionary = new Dictionary<char, char>();

    // Use this for initialization
    void Start ()
    {
        Initialise();
    }

    void Initialise()
    {
        // ready becomes true only after the whole table is built. A length mismatch or a duplicate
        // leaves it false, with the dictionaries possibly only partly filled.
        if (ready) { return; }

        if (alphaString.Length != encodestring.Length)
        {
            return;
        }

        for (int uu = 0; uu < alphaString.Length; uu++)
        {
            char _key = alphaString[uu];
            // Duplicates are checked on both sides so the reverse map is unambiguous, which keeps
            // Decode(Encode(s)) equal to s.
            if (encodeDictionary.ContainsKey(_key))
            {
                Debug.LogError("DUPE ALPHA");
                return;
            }
            char _value = encodestring[uu];
            if (decodeDictionary.ContainsKey(_value))
            {
                Debug.LogError("DUPE ENCODE");
                return;
            }

            encodeDictionary.Add(_key, _value);
            decodeDictionary.Add(_value, _key);
        }

        ready = true;
    }

    public string EncodeMyString(string inString)
    {
        if (!ready)
            Initialise();

        string outstring = string.Empty;
        // Works one character at a time, so the output always has the same length as the input.
        for (int r = 0; r < inString.Length; r++)
        {
            char c = inString[r];
            char outchar = c;
            if (encodeDictionary.ContainsKey(c))
            {
                outchar = encodeDictionary[c];
            }
            outstring += outchar;
        }

        return outstring;
    }

    public string DecodeMyString(string inString)
    {
        if (!ready)
            Initialise();

        string outstring = string.Empty;
        for (int r = 0; r < inString.Length; r++)
        {
            char c = inString[r];
            char outchar = c;
            if (decodeDictionary.ContainsKey(c))
            {
                outchar = decodeDictionary[c];
            }
            outstring += outchar;
        }

        return outstring;
    }
}
