/*
 * Plays music through MediaPlayer, and sound effects or voice lines through SoundEffectInstances,
 * each gated by its enabled flag and volume. A song has to be registered with LoadMusic before
 * PlayMusic can sound it. Sound effects are looked up in the AudioDB from the game's database each
 * time one is played. Started instances go into a list that is pruned of stopped ones on every new
 * play and emptied by StopAllSounds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;

namespace _Core
{
    /// <summary>
    /// Music, sound effects and voices, with their options.
    /// Keeps its state for every track and sound asked for; only assets built into the content are heard.
    /// </summary>
    public class AudioManager
    {
        /// <summary>
        /// Holds null for a track registered without a loaded Song; PlayMusic then records it as
        /// current but plays nothing.
        /// </summary>
        Dictionary<string, Song> music = new Dictionary<string, Song>();
        /// <summary>
        /// Instances started by Play, kept so stopped ones can be disposed and StopAllSounds can
        /// halt them all at once.
        /// </summary>
        List<SoundEffectInstance> playing = new List<SoundEffectInstance>();
        bool musicEnabled;
        /// <summary>
        /// Stays true from a PlayMusic made while music is enabled until StopMusic, even if the
        /// track had no Song, since nothing else clears it.
        /// </summary>
        bool musicPlaying;
        float musicVolume = 1;

        public bool LoadAudio { get; set; }
        public bool SoundEffectsEnabled { get; set; }
        public bool VoiceEnabled { get; set; }
        public float SoundVolume { get; set; } = 1;
        public string CurrentMusic { get; private set; }

        public bool MusicEnabled
        {
            get { return musicEnabled; }
            set
            {
                musicEnabled = value;
                if (!musicEnabled)
                {
                    StopMusic();
                }
            }
        }

        public float MusicVolume
        {
            get { return musicVolume; }
            set
            {
                musicVolume = value;
                // The stored value is not clamped, so MusicVolume reads back 1.5 while MediaPlayer
                // plays at 1.
                MediaPlayer.Volume = Math.Clamp(value, 0, 1);
            }
        }

        bool AssetExists(string assetName)
        {
            // Looks for the compiled .xnb under the content root next to the executable, so a
            // missing asset gives null instead of making ContentManager.Load throw.
            return File.Exists(Path.Combine(AppContext.BaseDirectory, GameBase.ptr.Content.RootDirectory, assetName + ".xnb"));
        }

        public void LoadMusic(string name)
        {
            string asset = "music/" + name;
            // Registering a name again overwrites its earlier entry.
            music[name] = LoadAudio && AssetExists(asset) ? GameBase.ptr.Content.Load<Song>(asset) : null;
        }

        public void Init()
        {
            MediaPlayer.Volume = Math.Clamp(musicVolume, 0, 1);
        }

        public bool AnyMusicPlaying()
        {
            return musicPlaying;
        }

        public void PlayMusic(string name)
        {
            PlayMusic(name, true);
        }

        public void PlayMusic(string name, bool loop)
        {
            if (!musicEnabled)
            {
                return;
            }
            // CurrentMusic and the playing flag are set before the Song check, so an unloaded
            // track still counts as playing.
            CurrentMusic = name;
            musicPlaying = true;
            Song song;
            if (music.TryGetValue(name, out song) && song != null)
            {
                MediaPlayer.IsRepeating = loop;
                MediaPlayer.Play(song);
            }
        }

        public void StopMusic()
        {
            musicPlaying = false;
            CurrentMusic = null;
            MediaPlayer.Stop();
        }

        SoundEffectInstance Play(string name, float volume)
        {
            AudioDB db = GameBase.ptr.Database.Get(AudioDB.key) as AudioDB;
            SoundEffect effect;
            if (db == null || !db.Loaded.TryGetValue(name, out effect))
            {
                return null;
            }
            // FindAll copies the stopped instances first, so removing them from the list inside
            // the loop doesn't break the enumeration.
            foreach (SoundEffectInstance done in playing.FindAll(p => p.State == SoundState.Stopped))
            {
                done.Dispose();
                playing.Remove(done);
            }
            SoundEffectInstance instance = effect.CreateInstance();
            instance.Volume = Math.Clamp(volume, 0, 1);
            instance.Play();
            playing.Add(instance);
            return instance;
        }

        public void PlaySound(string name)
        {
            if (SoundEffectsEnabled)
            {
                Play(name, SoundVolume);
            }
        }

        /// <summary>
        /// The world position is ignored; the sound plays at the plain effect volume.
        /// </summary>
        public void PlaySound(string name, Vector2 worldPosition)
        {
            PlaySound(name);
        }

        /// <summary>
        /// Plays a voice-over line; null when it wasn't played.
        /// </summary>
        public SoundEffectInstance PlayVoice(string name)
        {
            if (!VoiceEnabled)
            {
                return null;
            }
            // Voices use SoundVolume and still play when SoundEffectsEnabled is off.
            return Play(name, SoundVolume);
        }

        /// <summary>
        /// Also stops and disposes the voice instances that were returned to callers, so those
        /// references can't be used afterwards.
        /// </summary>
        public void StopAllSounds()
        {
            foreach (SoundEffectInstance instance in playing)
            {
                instance.Stop();
                instance.Dispose();
            }
            playing.Clear();
        }
    }
}
