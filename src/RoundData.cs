/*
 * Parses one round line of the form "topic, title, questions" into its fields. The question IDs
 * are separated by '.', and there must be exactly 12 of them for the parse to succeed.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class RoundData
{
    public string topicID;
    public string roundTitle;
    public List<string> questionList = new List<string>();     // unique identifiers of questions

    public bool DecodeRoundData(string fileLine)
    {
        // A title that contains a comma gives more than three chunks and fails.
        string[] allChunks = fileLine.Split(','); // round line: topic id, round title, question string
        if (allChunks.Length == 3)
        {
            return DecodeRoundData(allChunks[0],
                                   allChunks[1],
                                   allChunks[2]);
        }
        return false;
    }

    public bool DecodeRoundData(string _topicID, string _roundTitle, string _questionString)
    {
        topicID = _topicID;
        roundTitle = _roundTitle;

        // parse the question string
        string[] questions = _questionString.Split('.');

        // The topic and title are already assigned even when this count check fails. questionList
        // is appended to and never cleared, so decoding twice adds another 12 IDs.
        if (questions.Length == 12)
        {
            for(int i=0;i<questions.Length;i++)
                questionList.Add(questions[i]);

            return true;
        }

        return false;
    }
}
