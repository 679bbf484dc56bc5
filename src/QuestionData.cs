/*
 * Parses one comma-separated question row into this object. The row needs exactly six fields: ID,
 * voxel names separated by '|', question, answer, clues separated by '|', and background colour.
 * Any other count logs the row and returns false, leaving the three lists already cleared. A comma
 * inside a field changes the count, so such a row fails.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

[Serializable]
public class QuestionData
{
    public const string token_ObjectFile = "F:";
    public const string token_TextReveal = "R:";
    public const string token_TextClue = "C:";
    public const string token_Nationality = "N:";

    public string uniqueID;
    //list of vox left to right
    public List<ObscuredString> voxList = new List<ObscuredString>();
    public List<ObscuredString> voxListClue = new List<ObscuredString>();
    //list of clues or reveals
    public List<ObscuredString> clueList = new List<ObscuredString>();
    public ObscuredString question;
    public ObscuredString answer;
    public ObscuredBool hasProp;
    public string bgColor;

    public bool DecodeQuestionData(string qData)
    {
        voxListClue.Clear();
        voxList.Clear();
        clueList.Clear();
        string[] split = qData.Split(',');
        if (split.Length != 6)
        {
            Debug.Log(string.Format("Error on line {0}", qData));
            return (false);
        }
        uniqueID = split[0];
        string[] voxdata = split[1].Split('|');
        for (int y = 0; y < voxdata.Length; y++)
        {
            if (voxdata[y].Contains("#"))
            {

                // An entry containing '#' goes to the clue voxels with its first character
                // dropped, e.g. "#hat" becomes "hat".
                voxListClue.Add(voxdata[y].Substring(1, voxdata[y].Length - 1));
            }
            else
            {
                voxList.Add(voxdata[y]);
            }
        }
        question = split[2];
        answer = split[3];
        string[] clue = split[4].Split('|');
        hasProp = false; // may go away, set to true if the clue containes a voxeladdress, the front display has no clues
        for (int i = 0; i < clue.Length; i++)
        {
            clueList.Add(clue[i]);
            // hasProp becomes true if any clue starts with F, the first letter of
            // token_ObjectFile.
            hasProp |= clue[i].StartsWith("F");
        }
        bgColor = split[5];
        return (true);
    }
}
