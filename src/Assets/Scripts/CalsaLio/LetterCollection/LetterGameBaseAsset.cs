/*
 * Base behaviour for collectible letters. Subclasses supply the letter and background color, and
 * Collect appends the letter to a single progress record shared by every instance under one fixed
 * key. CollectedLetters reads that record and gives an empty string before anything is collected.
 */
using System;
using CalsaLio.Utils.PlayerPrefs;
using UnityEngine;

namespace CalsaLio.LetterCollection.Implementation.Game
{
	public abstract class LetterGameBaseAsset : MonoBehaviour
	{
		static readonly CustomPP<LetterQuestProgress> progress = new CustomPP<LetterQuestProgress>("LetterQuest.Progress");

		public abstract char Letter { get; set; }

		public abstract Color BackgroundColor { set; }

		public static string CollectedLetters => progress.Value.collectedLetters ?? string.Empty;

		protected void Collect()
		{
			var saved = progress.Value;
			saved.collectedLetters += Letter;
			progress.Value = saved;
		}

		[Serializable]
		public struct LetterQuestProgress
		{
			public string collectedLetters;
		}
	}
}
