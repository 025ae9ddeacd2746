using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.ExceptionServices;
using System.Threading;
using ConqueringOneself;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ConqueringOneself.Tests
{
    /// <summary>
    /// The one game of the test run. MonoGame wants every call on the thread that made the game,
    /// so each test body runs on that thread.
    /// </summary>
    public static class Play
    {
        public const string TUTORIAL_DONE = "[stat]\nname=Hero\ntutorial=4\n[end]\n";
        private static readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
        private static Main main;

        static Play()
        {
            new Thread(() => { foreach (Action a in work.GetConsumingEnumerable()) a(); }) { IsBackground = true }.Start();
        }

        public static void On(Action<Main> test)
        {
            ExceptionDispatchInfo error = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                work.Add(() =>
                {
                    try
                    {
                        if (main == null)
                        {
                            // The game is started from its output folder, as the README says.
                            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
                            File.Delete("save.dat");
                            HighScores.server = "http://localhost:" + FreePort() + "/";
                            main = new Main();
                            main.RunOneFrame();
                        }
                        test(main);
                    }
                    catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
                    done.Set();
                });
                done.Wait();
            }
            error?.Throw();
        }

        /// <summary>Starts the game again as a new run would, from the given save.dat or none.</summary>
        public static void Restart(Main main, string save)
        {
            if (save == null) File.Delete("save.dat"); else File.WriteAllText("save.dat", save);
            main.player = null;
            main.level = 1;
            main.victories = main.losses = main.tutorialState = 0;
            main.userID = -1;
            main.menuState = Main.MenuState.Main;
            main.battleState = Main.BattleState.Normal;
            Graphics.backlog.Clear();
            Graphics.ChangeAspectRatio(0);
            main.FirstStart();
        }

        /// <summary>A battle from the title, as FIGHT THE DEMON LORD starts it.</summary>
        public static void Battle(Main main)
        {
            Restart(main, TUTORIAL_DONE);
            main.StartCombat();
            Graphics.backlog.Clear();
        }

        /// <summary>One turn: the hero picks heroMove while the Demon Lord's pattern gives lordMove.</summary>
        public static void Turn(Main main, Attack heroMove, Attack lordMove)
        {
            main.player.availableAttacks = new List<Attack> { heroMove };
            main.enemyPattern = new List<Attack> { lordMove };
            main.enemyPtnCounter = 0;
            main.selectedItem = 0;
            main.gameState = Main.GameState.SelectingMove;
            main.Select();
        }

        /// <summary>Frames with Enter held for hurry-up, as a player types the log away.</summary>
        public static void Hurry(Main main)
        {
            for (int i = 0; i < 200 && main.gameState == Main.GameState.HandlingText; i++)
            {
                Graphics.hurryUp = true;
                main.RunOneFrame();
            }
        }

        public static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }
    }
}
