/*
 * Exercises the core engine pieces one at a time, driving them through the simulated frame loop
 * that EngineTest supplies: a GameEntity's state machine, event handlers keyed by channel and id,
 * per-channel message queues, SaveLoad files under the data folder and a singleton that outlives a
 * scene change. Each test sets up its own objects and uses EngineLoop.Step or Run wherever the
 * engine needs frames to pass before the result shows.
 */
using System.Collections.Generic;
using TortaRia.Core;
using TortaRia.Core.GenericStateMachine;
using TortaRia.Core.Messaging;
using TortaRia.Core.Messaging.EventSystem;
using TortaRia.Core.Save;
using UnityEngine;
using Xunit;

namespace Revolution.Tests
{
    public class CoreTests : EngineTest
    {
        /// <summary>
        /// Appends "Name.Method" to a list shared with the test, so the calls made to two states
        /// land in one sequence whose order can be asserted.
        /// </summary>
        private class RecordingState : State
        {
            public readonly List<string> m_Calls;
            private readonly string m_Name;

            public RecordingState(string name, List<string> calls)
            {
                m_Name = name;
                m_Calls = calls;
            }

            public override void Enter(GameEntity entity) { m_Calls.Add(m_Name + ".Enter"); }
            public override void Exit(GameEntity entity) { m_Calls.Add(m_Name + ".Exit"); }
            public override void Update(GameEntity entity) { m_Calls.Add(m_Name + ".Update"); }
        }

        [Fact]
        public void SetStateExitsTheOldStateEntersTheNewAndUpdatesItEachFrame()
        {
            // Expected trace: one Step after setting A gives A.Enter and A.Update, setting B calls
            // A.Exit before B.Enter, and Run(2) adds two B.Update entries, six entries in all.
            List<string> calls = new List<string>();
            GameEntity entity = new GameObject("entity").AddComponent<GameEntity>();
            entity.SetState(new RecordingState("A", calls));
            EngineLoop.Step();
            entity.SetState(new RecordingState("B", calls));
            EngineLoop.Run(2);

            Assert.Equal(new[] { "A.Enter", "A.Update", "A.Exit", "B.Enter", "B.Update", "B.Update" }, calls);
        }

        [Fact]
        public void EventsReachTheirHandlersUntilUnregistered()
        {
            List<object> received = new List<object>();
            System.Action<SimpleEvent> onInt = e => received.Add(e.m_Data);
            System.Action<SimpleEvent> onString = e => received.Add("refresh");
            // The int id and the string-name overload are both used here, so the test covers
            // registration and dispatch by either key.
            int id = MessagingManager.Hash("SOMETHING");
            MessagingManager.Instance.RegisterEvent("GamePlay", id, onInt);
            MessagingManager.Instance.RegisterEvent("UI", "RefreshCurrentUnit", onString);

            MessagingManager.Instance.DispatchEvent("GamePlay", id, new SimpleEvent(7));
            // Same id on a different channel: the expected result has no 8, so handlers are only
            // reached on the channel they were registered on.
            MessagingManager.Instance.DispatchEvent("Menu", id, new SimpleEvent(8));
            MessagingManager.Instance.DispatchEvent("UI", "RefreshCurrentUnit");
            MessagingManager.Instance.UnregisterEvent("GamePlay", id, onInt);
            MessagingManager.Instance.UnregisterEvent("UI", "RefreshCurrentUnit", onString);
            // Both handlers are gone by now, so neither 9 nor a second "refresh" may appear; the
            // expected list holds only 7 and one "refresh".
            MessagingManager.Instance.DispatchEvent("GamePlay", id, new SimpleEvent(9));
            MessagingManager.Instance.DispatchEvent("UI", "RefreshCurrentUnit");

            Assert.Equal(new object[] { 7, "refresh" }, received);
        }

        [Fact]
        public void QueuedMessagesComeOutInOrderAndClearChannelEmptiesIt()
        {
            // Reached through the generic Singleton here and through MessagingManager.Instance
            // elsewhere; the last test asserts that these are the same object.
            MessagingManager messaging = Singleton<MessagingManager>.Instance;
            messaging.QueueMessage("Data", new SimpleBroadcast(1));
            messaging.QueueMessage("Data", new SimpleBroadcast(2));

            // The queue is first in, first out: 1 comes out before 2.
            Assert.Equal(1, messaging.DequeueMessage("Data").m_Type);
            Assert.Equal(2, messaging.DequeueMessage("Data").m_Type);
            Assert.False(messaging.HasQueueItems("Data"));

            messaging.QueueMessage("Data", new SimpleBroadcast(3));
            messaging.ClearChannel("Data");
            Assert.False(messaging.HasQueueItems("Data"));
            // Once the channel is empty, dequeuing throws an InvalidOperationException or a
            // subclass of it, since ThrowsAny also accepts derived types.
            Assert.ThrowsAny<System.InvalidOperationException>(() => messaging.DequeueMessage("Data"));
        }

        /// <summary>
        /// A plain class with public fields, so SaveLoad has both a scalar and a list to write and
        /// read back.
        /// </summary>
        private class Progress
        {
            public int m_Level;
            public List<string> m_Names = new List<string>();
        }

        [Fact]
        public void SaveLoadWritesUnderTheDataFolderAndReadsItBack()
        {
            SaveLoad.SetSaveFilename("core_test");
            SaveLoad.Save(new Progress { m_Level = 3, m_Names = { "Ana", "Rui" } });

            // The name is given without an extension, and the file is expected as "core_test.save"
            // directly under DataFolder.
            Assert.True(System.IO.File.Exists(System.IO.Path.Combine(DataFolder, "core_test.save")));
            Assert.True(SaveLoad.HasSaveFile("core_test"));
            Progress loaded = SaveLoad.Load<Progress>();
            Assert.Equal(3, loaded.m_Level);
            Assert.Equal(new[] { "Ana", "Rui" }, loaded.m_Names);

            SaveLoad.Delete();
            Assert.False(SaveLoad.HasSaveFile("core_test"));
            // With no file present, Load is expected to return a default Progress (level 0) rather
            // than throw.
            Assert.Equal(0, SaveLoad.Load<Progress>().m_Level);
        }

        [Fact]
        public void SingletonInstanceIsOneObjectThatSurvivesASceneLoad()
        {
            EngineLoop.RegisterScene("SCN_Next", () => new GameObject("scene object"));
            MessagingManager first = MessagingManager.Instance;
            Assert.Same(first, Singleton<MessagingManager>.Instance);

            // The load only takes effect once a frame has run, hence the Step before the checks.
            UnityEngine.SceneManagement.SceneManager.LoadScene("SCN_Next");
            EngineLoop.Step();

            Assert.Equal("SCN_Next", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Assert.Same(first, MessagingManager.Instance);
            // Exactly one MessagingManager exists after the load, so the singleton was neither
            // destroyed nor duplicated.
            Assert.Single(Object.FindObjectsOfType<MessagingManager>());
        }
    }
}
