/*
 * Saves and loads settings and progress as a text stream with one value per line: format version,
 * audio toggles, difficulty, tutorial and subtitle flags, chapter and achievement data, vibration,
 * then the two volumes. Read consumes the lines in the same order Write emits them. The done flag
 * is true only after a whole pass has finished.
 */
using System;
using System.IO;
using _Core;

namespace _Game
{
	public class DwStoragePersistent
	{
	}
	
	public class DwStorage : IStorageUser
	{
		/// <summary>
		/// Cleared at the start of each Read or Write and set at the end, so an exception part-way
		/// through leaves it false.
		/// </summary>
		public bool done = false;
		
		public void Read(StreamReader reader)
		{
			done = false;
			string line;
			
			line = reader.ReadLine();
			// The version read here decides further down whether the volume lines are present.
			Storage.fileVersionIn = Convert.ToInt32(line);
			
			// Audio
			line = reader.ReadLine();
			// Any nonzero integer reads as true; Write emits only 1 or 0.
			GameBase.ptr.AudioManager.MusicEnabled = Convert.ToInt32(line) == 0 ? false : true;
			line = reader.ReadLine();
			GameBase.ptr.AudioManager.SoundEffectsEnabled = Convert.ToInt32(line) == 0 ? false : true;
			line = reader.ReadLine();
			GameBase.ptr.AudioManager.VoiceEnabled = Convert.ToInt32(line) == 0 ? false : true;
			
			// Options
			line = reader.ReadLine();
			GameBase.ptr.Difficulty = (Difficulty)Convert.ToInt32(line);
			line = reader.ReadLine();
			GameBase.ptr.Tutorial = Convert.ToInt32(line) == 0 ? false : true;
			line = reader.ReadLine();
			GameBase.ptr.Subtitles = Convert.ToInt32(line) == 0 ? false : true;
			
			// Specific
			DwGame dwGame = GameBase.ptr as DwGame;
			// Chapter and achievement data sit between the options and the vibration flag, so
			// their Read and Write must handle the same number of lines.
			dwGame.ChapterManager.Read(reader);
			GameBase.ptr.AchievementManager.Read(reader);
			
			line = reader.ReadLine();
			GameBase.ptr.Vibration = Convert.ToInt32(line) == 0 ? false : true;
			
			// Version 1 files end before the volumes, so the current volume values are kept.
			if(Storage.fileVersionIn >= 2)
			{
				line = reader.ReadLine();
				GameBase.ptr.AudioManager.SoundVolume = float.Parse(line);
				line = reader.ReadLine();
				GameBase.ptr.AudioManager.MusicVolume = float.Parse(line);
			}
			
			done = true;
		}
		
		public void Write(StreamWriter writer)
		{
			done = false;
			
			// Writes version 3; Read only tests for at least 2, so versions 2 and 3 are read the
			// same way.
			writer.WriteLine(3);
			writer.WriteLine(GameBase.ptr.AudioManager.MusicEnabled ? 1 : 0);
			writer.WriteLine(GameBase.ptr.AudioManager.SoundEffectsEnabled ? 1 : 0);
			writer.WriteLine(GameBase.ptr.AudioManager.VoiceEnabled ? 1 : 0);
			
			writer.WriteLine((int)GameBase.ptr.Difficulty);
			writer.WriteLine(GameBase.ptr.Tutorial ? 1 : 0);
			writer.WriteLine(GameBase.ptr.Subtitles ? 1 : 0);
			
			DwGame dwGame = GameBase.ptr as DwGame;
			dwGame.ChapterManager.Write(writer);
			GameBase.ptr.AchievementManager.Write(writer);
			
			writer.WriteLine(GameBase.ptr.Vibration ? 1 : 0);
            
			// Volumes use the writer's culture-dependent float format, and float.Parse in Read
			// uses the current culture too.
			writer.WriteLine(GameBase.ptr.AudioManager.SoundVolume);
			writer.WriteLine(GameBase.ptr.AudioManager.MusicVolume);
			
			done = true;
		}
	}
}
