/*
 * Runs levels through the static Program host and checks its shared Debug.lines log. Begin starts
 * a level, Run sends commands and then fails on any logged line starting with "exception", and
 * Count and Printed read the log. Parallel runs are switched off because this state is static.
 */
using System.Collections.Generic;
using System.Linq;
using Play;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>Plays a level through the host's own commands and reads what it printed.</summary>
    static class Game
    {
        public static void Begin(int level, params string[] commands)
        {
            Program.Start(level);
            Run(commands);
        }

        public static void Run(params string[] commands)
        {
            foreach (var command in commands) Program.Run(command);
            Assert.DoesNotContain(Debug.lines, line => line.StartsWith("exception"));
        }

        public static Transform Find(string path) => Program.Find(path);

        public static T Get<T>(string path) => Program.Find(path).GetComponent<T>();

        public static int Count(string line) => Debug.lines.Count(l => l == line);

        /// <summary>The lines were printed in this order, others between them allowed.</summary>
        public static void Printed(params string[] lines)
        {
            int at = 0;
            foreach (var line in lines)
            {
                int found = Debug.lines.IndexOf(line, at);
                Assert.True(found >= 0, $"'{line}' not printed after line {at}:\n" + string.Join("\n", Debug.lines.Skip(at)));
                // Resuming one past the match keeps the order strict, so Printed("a", "a") passes
                // only if "a" was logged twice.
                at = found + 1;
            }
        }
    }
}
