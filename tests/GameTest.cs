/*
 * Runs each test body in its own AssemblyLoadContext holding fresh copies of the Tests, Start,
 * DunkMaster and Stubs assemblies, so every static singleton, pool and setting starts over, as in
 * a new process. Fresh rebuilds the lambda and its captured fields inside that copy and invokes it
 * there. Boot then points the game at a save folder, seeds Random and starts it, and the helpers
 * read shown texts and drive frames until an enemy can be hit or has died. Targetable, Kill, Gold
 * and Diamonds only work after Boot inside the same Fresh call.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;
using AFramework;
using DunkMaster;
using Start;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Each game runs in a fresh load of the game's assemblies, as a new process would: its own
    /// singletons, pools and scene. Fresh(body) runs the lambda there; it may capture strings and numbers.</summary>
    public abstract class GameTest
    {
        /// <summary>
        /// Only the four listed assemblies are loaded again; for any other name Load returns null,
        /// so the runtime resolves it from the default context and it is shared with the test
        /// runner.
        /// </summary>
        class GameContext : AssemblyLoadContext
        {
            static readonly string[] Own = { "Tests", "Start", "DunkMaster", "Stubs" };

            protected override Assembly Load(AssemblyName name)
            {
                // The copy is read from the test run's base directory by simple name, so
                // "DunkMaster" becomes DunkMaster.dll beside the tests.
                return Own.Contains(name.Name) ? LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll")) : null;
            }
        }

        protected static void Fresh(Action body)
        {
            // Loading the test assembly itself into the new context makes its references to Start,
            // DunkMaster and Stubs go through Load too, which gives the whole game a fresh copy.
            var assembly = new GameContext().LoadFromAssemblyPath(typeof(GameTest).Assembly.Location);
            // The lambda's declaring type is looked up by full name in the fresh copy, because the
            // type in hand belongs to the default context.
            var type = assembly.GetType(body.Method.DeclaringType.FullName);
            object target = null;
            if (body.Target != null)
            {
                // When the lambda captures variables, a new instance of its target type is made in
                // the fresh copy; the true flag allows a non-public parameterless constructor.
                target = Activator.CreateInstance(type, true);
                foreach (var field in body.Target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    var value = field.GetValue(body.Target);
                    // A captured object whose type comes from this test assembly is not carried
                    // over: it is replaced by a new default instance of the same type from the
                    // copy. So only values such as strings and numbers keep their contents.
                    if (value != null && value.GetType().Assembly == typeof(GameTest).Assembly)
                        value = Activator.CreateInstance(assembly.GetType(value.GetType().FullName), true);
                    type.GetField(field.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
                }
            }
            var method = type.GetMethod(body.Method.Name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            // Reflection wraps anything the body throws in TargetInvocationException; rethrowing
            // the inner exception through ExceptionDispatchInfo keeps its stack, so xUnit reports
            // the failing assertion itself.
            try { method.Invoke(target, null); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        }

        protected static string NewSave()
        {
            // Each call creates a new temporary folder with a "dunk-" prefix, so tests never share
            // a save.
            return Directory.CreateTempSubdirectory("dunk-").FullName;
        }

        /// <summary>Starts the game on the save folder, as the start does.</summary>
        protected static Game Boot(string save, bool tutorialsDone = true)
        {
            Host.PersistentDataPath = save;
            // A fixed seed makes random choices in the game repeat from run to run, which the
            // exact expected numbers in the tests depend on.
            UnityEngine.Random.InitState(7);
            // The tutorial save is written only when absent, so a later start on the same folder
            // keeps whatever tutorial progress an earlier start saved.
            if (tutorialsDone && !File.Exists(Path.Combine(save, "tutorial.json")))
                File.WriteAllText(Path.Combine(save, "tutorial.json"), "{\"Completed\":[0,1,2,3,4,5]}");
            var game = new Game();
            game.Boot();
            return game;
        }

        protected static string Text(string path)
        {
            // Texts are matched by the end of their path; when several match, the first one in
            // Host.Texts order is returned.
            var found = Host.Texts().Where(t => t.Key.EndsWith(path)).ToList();
            Assert.True(found.Count > 0, "nothing shows " + path);
            return found[0].Value;
        }

        protected static bool Shows(string path)
        {
            return Host.Texts().Any(t => t.Key.EndsWith(path));
        }

        protected static EnemyLogic Target()
        {
            return SingletonMono<LevelManager>.instance.GetTarget();
        }

        /// <summary>Runs frames until the enemy can be hit.</summary>
        protected static EnemyLogic Targetable()
        {
            // Target is read again on each of up to 300 frames, since the current enemy can change
            // while waiting.
            for (int i = 0; i < 300 && (Target() == null || !Target().CanTarget); i++) Host.Frame();
            Assert.True(Target() != null && Target().CanTarget, "no enemy to hit");
            return Target();
        }

        /// <summary>Kills the current enemy through the game's damage path and waits for the next one.</summary>
        protected static void Kill()
        {
            var enemy = Targetable();
            // Damage equal to the enemy's full MaxHp goes through GameManager, so rewards,
            // progress and achievements count the kill as they would for a tap.
            SingletonMono<GameManager>.instance.OnDealDamage(enemy.MaxHp);
            // Waits until another enemy, or none, is the target; after 300 frames it returns
            // without asserting.
            for (int i = 0; i < 300 && Target() == enemy; i++) Host.Frame();
        }

        protected static BigInteger Gold { get { return Singleton<GameData>.instance.GetCurrentGold(); } }
        protected static BigInteger Diamonds { get { return Singleton<GameData>.instance.GetCurrentDiamond(); } }
    }
}
