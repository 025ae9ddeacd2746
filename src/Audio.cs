using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;

namespace ConqueringOneself
{
    /// <summary>
    /// Music and sound are kept in separate maps keyed by bare file name. LoadContent must run
    /// before any Play call.
    /// </summary>
    public static class Audio
    {
        // references to loaded music and sound
        public static Dictionary<string, SoundEffect> sounds;
        public static Dictionary<string, SoundEffect> music;

        // the current music playing
        public static SoundEffectInstance currentMusic = null;

        // Loads music and sound
        public static void LoadContent(Microsoft.Xna.Framework.Game game)
        {
            LoadMusic(game);
            LoadSound(game);
        }

        // Loads all the music inside the Content directory.
        // That's all the music we'll need in this game, so the game only loads them once.
        public static void LoadMusic(Microsoft.Xna.Framework.Game game)
        {
            music = new Dictionary<string, SoundEffect>();
            // The path is searched recursively, so files in subfolders under Music are loaded too.
            DirectoryInfo d = new DirectoryInfo(Path.Combine(game.Content.RootDirectory, "Music"));
            FileInfo[] files = d.GetFiles("*", SearchOption.AllDirectories);

            // get all the music file paths
            List<string> paths = new List<string>();
            foreach (FileInfo f in files)
            {
                // 9 is the length of "/Content/". For example, ".../Content/Music/duel.xnb"
                // becomes "Music/duel.xnb", which is the relative form Content.Load expects.
                string trimmed = f.FullName.Substring(f.FullName.LastIndexOf(Path.DirectorySeparatorChar + "Content" + Path.DirectorySeparatorChar) + 9);
                paths.Add(trimmed.Replace("\\", "/"));
            }

            // load all music files
            for (int i = 0; i < paths.Count; i++)
            {
                // determine the key (name) to connect to the music
                string key = paths[i].Substring(0, paths[i].LastIndexOf("."));
                // The key drops both the folder and the extension, so "Music/a/duel.xnb" is keyed
                // "duel". Names must be unique across subfolders, because Dictionary.Add throws on
                // a duplicate key.
                if (key.Contains("/"))
                    key = key.Substring(key.LastIndexOf("/") + 1);

                // load the music
                if (paths[i].EndsWith(".xnb"))
                {
                    SoundEffect sound = game.Content.Load<SoundEffect>(paths[i].Substring(0, paths[i].LastIndexOf(".")));
                    sound.Name = key;
                    music.Add(key, sound);
                }
            }
        }

        // Loads all the sound inside the Content directory.
        // That's all the sound we'll need in this game, so the game only loads them once.
        public static void LoadSound(Microsoft.Xna.Framework.Game game)
        {
            sounds = new Dictionary<string, SoundEffect>();
            // Same steps as LoadMusic, but on the Sound folder.
            DirectoryInfo d = new DirectoryInfo(Path.Combine(game.Content.RootDirectory, "Sound"));
            FileInfo[] files = d.GetFiles("*", SearchOption.AllDirectories);

            // get all the sound file paths
            List<string> paths = new List<string>();
            foreach (FileInfo f in files)
            {
                string trimmed = f.FullName.Substring(f.FullName.LastIndexOf(Path.DirectorySeparatorChar + "Content" + Path.DirectorySeparatorChar) + 9);
                paths.Add(trimmed.Replace("\\", "/"));
            }

            // load all sound files
            for (int i = 0; i < paths.Count; i++)
            {
                // determine the key (name) to connect to the sound
                string key = paths[i].Substring(0, paths[i].LastIndexOf("."));
                if (key.Contains("/"))
                    key = key.Substring(key.LastIndexOf("/") + 1);

                // load the sound
                if (paths[i].EndsWith(".xnb"))
                {
                    SoundEffect sound = game.Content.Load<SoundEffect>(paths[i].Substring(0, paths[i].LastIndexOf(".")));
                    sound.Name = key;
                    sounds.Add(key, sound);
                }
            }
        }

        // play music
        public static void PlayMusic(string name, bool loop = true)
        {
            // Stops and frees the previous instance so that only one track plays at a time.
            if (currentMusic != null)
            {
                if (currentMusic.State == SoundState.Playing)
                {
                    currentMusic.Stop();
                }
                currentMusic.Dispose();
            }

            // Unlike PlaySound, an unknown name throws KeyNotFoundException here.
            currentMusic = music[name].CreateInstance();
            currentMusic.IsLooped = loop;
            currentMusic.Play();
        }

        // play a sound effect
        public static void PlaySound(string name)
        {
            // Unknown names are ignored quietly.
            if (sounds.ContainsKey(name))
            {
                // A pooled instance on every call, so the same sound can overlap itself.
                sounds[name].Play();
            }
        }
    }
}
