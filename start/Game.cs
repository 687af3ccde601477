/*
 * Runs the game without a window and reports on it as text. Boot builds and wakes the scene, hooks
 * tutorial events and Host.FrameEnded, and steps frames until LevelManager has a target. After
 * that, each FrameEnded calls Snapshot, which compares the visible texts and open popups with
 * mLast and logs what differs. Do turns one typed command into pointer input through Input and
 * frames through Host, then returns Report. Report prints each key's logged values and clears the
 * log, so every report covers only the time since the previous one.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using AFramework;
using DunkMaster;
using UnityEngine;

namespace Start
{
    /// <summary>One run of the game: builds the scene, runs frames until the game has started, then plays
    /// typed commands and reports what changed on the screen while they ran.</summary>
    public class Game
    {
        /// <summary>Where taps land: the middle of the play area, in screen pixels.</summary>
        public static readonly Vector2 PlayArea = new Vector2(360, 700);

        /// <summary>
        /// Keys in the order they first changed since the last Report, so the report lines keep
        /// that order; mChanges holds each key's sequence of values.
        /// </summary>
        readonly List<string> mOrder = new List<string>();
        readonly Dictionary<string, List<string>> mChanges = new Dictionary<string, List<string>>();
        /// <summary>
        /// What the screen showed at the last Snapshot; it is replaced by a new dictionary each
        /// time.
        /// </summary>
        Dictionary<string, string> mLast = new Dictionary<string, string>();

        public bool Quitted { get; private set; }

        /// <summary>Builds and wakes the scene and runs frames until the first enemy is out; returns the screen.</summary>
        public string Boot()
        {
            Scene.Build();
            Host.Awaken();
            // Tutorial events go into the same change log as the screen, under the key "tutorial
            // <name>". The name comes from TutorialPart when the id is defined there, otherwise
            // from casting the id to Tutorial.EType.
            SingletonMono<TutorialManager>.instance.OnTutorialEvent += (id, trigger) =>
                Note("tutorial", Enum.GetName(typeof(TutorialManager.TutorialPart), id) ?? ((Tutorial.EType)id).ToString(), trigger.ToString());
            Host.FrameEnded += Snapshot;
            // At most 300 frames, so Boot returns even if no target appears; the Report after it
            // discards the changes logged during boot.
            for (int i = 0; i < 300 && SingletonMono<LevelManager>.instance.GetTarget() == null; i++) Host.Frame();
            Report();
            return Screen();
        }

        public string Do(string line)
        {
            var words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return "";
            float number = 0;
            // Only the last word is read as a number, in the invariant culture, so "1.5" parses
            // the same in any locale; number stays 0 when it is missing or unreadable.
            bool hasNumber = words.Length > 1 && float.TryParse(words[words.Length - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out number);
            if (!hasNumber) number = 0;
            switch (words[0])
            {
                case "tap":
                    // "tap" alone taps once, and "tap N" needs N of at least 1; N is truncated, so
                    // "tap 2.7" taps twice. A bad form breaks out of the switch to the
                    // unknown-command message.
                    if (words.Length > 2 || (words.Length == 2 && (!hasNumber || number < 1))) break;
                    if (Covered()) return "The play area is covered: close the popup or the tab first.";
                    for (int i = 0; i < (words.Length == 2 ? (int)number : 1); i++)
                    {
                        // Press and release fall in separate frames, so ActionPhaseTouch sees the
                        // button go down in one Update and come up in the next, which ends the
                        // press.
                        Input.Press(PlayArea);
                        Host.Frame();
                        Input.Release();
                        Host.Frame();
                    }
                    return Report();
                case "hold":
                    if (words.Length != 2 || !hasNumber || number <= 0) break;
                    if (Covered()) return "The play area is covered: close the popup or the tab first.";
                    Input.Press(PlayArea);
                    // The pointer stays down for the given seconds, and ActionPhaseTouch.IsHold
                    // stays true throughout.
                    Host.Run(number);
                    Input.Release();
                    Host.Frame();
                    return Report();
                case "swipe":
                    if (words.Length != 2 || !hasNumber) break;
                    if (Covered()) return "The play area is covered: close the popup or the tab first.";
                    Input.Press(PlayArea);
                    Host.Frame();
                    // DY is in screen pixels. ActionPhaseTouch compares the release y with the
                    // press y, so outside a tutorial DY of 100 or more opens the upgrade tab when
                    // no tab is open; during a tutorial any DY goes to EndStep.
                    Input.Move(PlayArea + new Vector2(0, number));
                    Host.Frame();
                    Input.Release();
                    Host.Frame();
                    return Report();
                case "click":
                    // SECONDS is optional and must not be negative; the name is always the second
                    // word.
                    if (words.Length < 2 || words.Length > 3 || (words.Length == 3 && (!hasNumber || number < 0))) break;
                    return Click(words[1], words.Length == 3 ? number : 0);
                case "wait":
                    if (words.Length != 2 || !hasNumber || number <= 0) break;
                    Host.Run(number);
                    return Report();
                case "screen":
                    if (words.Length != 1) break;
                    return Screen();
                case "pause":
                    if (words.Length != 1) break;
                    // Plays out a trip to the background and back: focus is lost, then pause, and
                    // they are undone in reverse order.
                    Host.Broadcast("OnApplicationFocus", false); // the phone sends the app to the background...
                    Host.Broadcast("OnApplicationPause", true);
                    Host.Broadcast("OnApplicationPause", false); // ...and back
                    Host.Broadcast("OnApplicationFocus", true);
                    return Report();
                case "quit":
                    Quit();
                    return "Saved.";
            }
            return "Unknown command '" + line.Trim() + "'. Commands: tap [N] | hold SECONDS | swipe DY | click NAME [SECONDS] | wait SECONDS | screen | pause | quit";
        }

        /// <summary>Saves, as the application does when it quits.</summary>
        public void Quit()
        {
            // Program also calls Quit after its loop ends, so this guard keeps OnApplicationQuit,
            // and with it the save, to a single broadcast.
            if (Quitted) return;
            Quitted = true;
            Host.Broadcast("OnApplicationQuit");
        }

        static bool Covered()
        {
            // This is the same flag ActionPhaseTouch checks before it accepts a press, so a
            // covered play area would ignore the input anyway.
            return SingletonMono<GameManager>.instance.IsPauseAction;
        }

        string Click(string name, float seconds)
        {
            var matches = Host.Clickables().Where(g => Host.PathMatches(g, name)).ToList();
            var exact = matches.Where(g => g.name == name || Host.PathOf(g) == name).ToList();
            // Exact matches, by object name or by full path, win only when the loose match is
            // ambiguous. A single loose match is used as it is.
            if (matches.Count > 1 && exact.Count > 0) matches = exact;
            if (matches.Count == 0) return "Nothing active to click named '" + name + "' (see 'screen').";
            if (matches.Count > 1) return "'" + name + "' could be: " + string.Join(", ", matches.Select(Host.PathOf));
            var target = matches[0];
            var button = target.GetComponent<UnityEngine.UI.Button>();
            // A non-interactable button is still passed to Host.Click; the note only warns about
            // it in the reply.
            string note = button != null && !button.interactable ? Host.PathOf(target) + " is not interactable.\n" : "";
            Host.Click(target, seconds);
            // One frame runs after the click so its effects reach the report.
            Host.Frame();
            return note + Report();
        }

        void Note(string key, string value, string change)
        {
            Record(key + " " + value, change);
        }

        void Record(string key, string value)
        {
            List<string> values;
            if (!mChanges.TryGetValue(key, out values))
            {
                mChanges[key] = values = new List<string>();
                mOrder.Add(key);
            }
            // A value equal to the last one logged for that key is dropped, so A, A, B is logged
            // as A -> B.
            if (values.Count == 0 || values[values.Count - 1] != value) values.Add(value);
        }

        Dictionary<string, string> Shown()
        {
            var shown = new Dictionary<string, string>();
            // Newlines are flattened so each value fits on one report line.
            foreach (var t in Host.Texts()) shown[t.Key] = t.Value.Replace("\n", " ");
            foreach (var popup in OpenPopups()) shown["popup " + popup] = "open";
            return shown;
        }

        static IEnumerable<string> OpenPopups()
        {
            foreach (Transform child in SingletonMono<PopupManager>.instance.transform)
                if (child.gameObject.activeSelf && child.GetComponent<PopupBase>() != null) yield return child.name.Replace("(Clone)", "");
        }

        void Snapshot()
        {
            var now = Shown();
            foreach (var pair in now)
            {
                string before;
                // A key seen before is logged when its value differs. A new key is logged only
                // when it is not empty, so blank texts that appear stay quiet.
                if (mLast.TryGetValue(pair.Key, out before) ? before != pair.Value : pair.Value != "") Record(pair.Key, pair.Value);
            }
            // A popup that disappears is logged as "closed". Texts that disappear are not logged
            // at all.
            foreach (var key in mLast.Keys.Where(k => k.StartsWith("popup ") && !now.ContainsKey(k))) Record(key, "closed");
            mLast = now;
        }

        /// <summary>What changed on the screen since the last report, a line each.</summary>
        string Report()
        {
            var lines = mOrder.Select(key =>
            {
                var v = mChanges[key];
                // More than four values collapse to the first two, "..." and the last; for example
                // 1,2,3,4,5 shows as "1 -> 2 -> ... -> 5".
                var shown = v.Count > 4 ? new[] { v[0], v[1], "...", v[v.Count - 1] } : v.ToArray();
                return key + ": " + string.Join(" -> ", shown);
            }).ToList();
            mOrder.Clear();
            mChanges.Clear();
            return lines.Count == 0 ? "(nothing changed)" : string.Join("\n", lines);
        }

        /// <summary>Everything the screen shows: texts, open popups, what can be clicked, GUI labels.</summary>
        public string Screen()
        {
            var lines = new List<string> { "-- screen --" };
            // Empty texts are left out of the screen listing.
            lines.AddRange(Host.Texts().Where(t => t.Value != "").Select(t => t.Key + ": " + t.Value.Replace("\n", " ")));
            var popups = OpenPopups().ToList();
            if (popups.Count > 0) lines.Add("popups: " + string.Join(", ", popups));
            if (SingletonMono<TutorialManager>.instance.OnTutorial) lines.Add("tutorial: the next tap, swipe or hold on the play area goes to the tutorial");
            lines.Add("-- clickable --");
            lines.AddRange(Host.Clickables().Select(g =>
            {
                var b = g.GetComponent<UnityEngine.UI.Button>();
                return Host.PathOf(g) + (b != null && !b.interactable ? " (not interactable)" : "");
            }));
            if (GUI.Labels.Count > 0) lines.Add("-- gui --");
            lines.AddRange(GUI.Labels);
            return string.Join("\n", lines);
        }
    }
}
