/*
 * Tracks one answer's progress as bit flags packed into one obscured integer, with clues in bits 0
 * to 3 and then answered, voice clue and letters. Each getter tests one bit, each setter ORs it in
 * or masks it out and leaves the other bits alone, and ResetStatus or the default constructor
 * clears every flag.
 */
using UnityEngine;
using System;
using CodeStage.AntiCheat.ObscuredTypes;

[System.Serializable]
public class AnswerStatus
{
	public AnswerStatus()
	{
		this.status = 0;
	}

	public AnswerStatus(int _status)
	{
		this.status = _status;
	}

	public void SetStatus(int _status)
	{
		this.status = _status;
	}
	
	public int GetStatus()
	{
		return this.status; 
	}

	public void ResetStatus()
	{
		this.status = 0;	
	}

	/// <summary>
	/// Each value is a single bit so the flags can combine, and because SetRevealedClue uses 1
	/// &lt;&lt; index, clue indices 0 to 3 line up with clue1 to clue4.
	/// </summary>
	private enum Revealed
	{
		clue1 		= 1,
		clue2 		= 2,
		clue3 		= 4,	
		clue4 		= 8,	
		answered 	= 16,
		clueVOX 	= 32,
		letters 	= 64
		
	};

	public bool GetAnswered()
	{
		return (status & (int)Revealed.answered) != 0;
	}

	public void SetAnswered(bool _bSet = true)
	{
		if(_bSet)
		{
			this.status = this.status | (int)Revealed.answered;
		}
		else
		{
			this.status = this.status & ~(int)Revealed.answered;
		}
	
	}

	
	public bool GetRevealedClueVOX()
	{
		return (status & (int)Revealed.clueVOX) != 0;
	}
	
	public void SetRevealedClueVOX(bool _bSet = true)
	{
		if(_bSet)
		{
			this.status = this.status | (int)Revealed.clueVOX;
		}
		else
		{
			this.status = this.status & ~(int)Revealed.clueVOX;
		}
		
	}


	public bool GetRevealedLetters()
	{
		return (status & (int)Revealed.letters) != 0;
	}
	
	public void SetRevealedLetters(bool _bSet = true)
	{
		if(_bSet)
		{
			this.status = this.status | (int)Revealed.letters;
		}
		else
		{
			this.status = this.status & ~(int)Revealed.letters;
		}
		
	}

	public bool GetRevealedClue(int clueIndex)
	{
			return (status & (1 << clueIndex)) != 0;
	}

	public void SetRevealedClue(int clueIndex = 0, bool _bSet = true)
	{
			if(_bSet)
			{
				this.status = this.status | (1 << clueIndex);
			}
			else
			{
				this.status = this.status & ~(1 << clueIndex);
			}

	}

	/// <summary>
	/// Returns the length of the unbroken run of revealed clues from index 0, stopping at the first
	/// gap, so status 0b1011 gives 2 rather than 3 and all four set gives 4.
	/// </summary>
	public int GetClueRevealedCount()
	{
		int clueIndex;
		for(clueIndex = 0; clueIndex < 4; ++clueIndex)
		{
			if((status & (1 << clueIndex)) == 0) return clueIndex;
		}

		return clueIndex;
	}



	private ObscuredInt status = 0;
}
