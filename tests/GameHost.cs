using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using SoG;

namespace Game.Tests
{
    /// <summary>
    /// Runs one Game1, as Program.Main makes it, on a thread of its own (its window and graphics
    /// device belong to that thread) and lets tests step its frames there. Its save folder is a
    /// fresh temporary folder.
    /// </summary>
    public sealed class GameHost : IDisposable
    {
        private readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        private readonly Thread thread;

        public Game1 Game { get; private set; }
        public string SaveFolder { get; }

        public GameHost()
        {
            SaveFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(SaveFolder);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", SaveFolder);
            thread = new Thread(() =>
            {
                foreach (Action a in queue.GetConsumingEnumerable())
                    a();
            });
            thread.IsBackground = true;
            thread.Start();
            Run(() =>
            {
                Program.game = new Game1();
                Game = Program.game;
            });
            FramesUntil(g => g.InitLoadComplete && g.xStateMaster.enGameState == StateMaster.GameStates.MainMenu, 3000);
        }

        /// <summary> Runs the action on the game's thread and waits for it; its exception is rethrown here. </summary>
        public void Run(Action a)
        {
            Exception error = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                queue.Add(() =>
                {
                    try { a(); }
                    catch (Exception e) { error = e; }
                    done.Set();
                });
                done.Wait();
            }
            if (error != null)
                throw new Exception("on the game's thread: " + error.Message, error);
        }

        public T Run<T>(Func<Game1, T> f)
        {
            T result = default(T);
            Run(() => result = f(Game));
            return result;
        }

        public void Frames(int iCount)
        {
            Run(() =>
            {
                for (int i = 0; i < iCount; i++)
                    Game.RunOneFrame();
            });
        }

        /// <summary> Steps frames until the condition holds; false if it still fails after iMax frames. </summary>
        public bool FramesUntil(Func<Game1, bool> condition, int iMax)
        {
            return Run(g =>
            {
                for (int i = 0; i < iMax; i++)
                {
                    if (condition(g))
                        return true;
                    g.RunOneFrame();
                    Thread.Sleep(1);
                }
                return condition(g);
            });
        }

        public void Dispose()
        {
            Run(() => Game.Dispose());
            queue.CompleteAdding();
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", null);
        }
    }
}
