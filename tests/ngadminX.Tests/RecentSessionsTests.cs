/*
 * Tests the recent-session store against its registry section. It covers appending logins, moving
 * a session within its group, and reloading through a new instance to prove what was saved. xUnit
 * builds a new class instance per test, so the constructor and Dispose clear the section around
 * every test. Fresh uses Activator.CreateInstance with nonPublic true, which also reaches a
 * non-public parameterless constructor.
 */
using System;
using System.Linq;
using RecentSessions = melleVan.RecentSessions;
using melleVan.Core;
using Microsoft.Win32;
using Xunit;

namespace ngadminX.Tests
{
    public class RecentSessionsTests : IDisposable
    {
        public RecentSessionsTests()
        {
            // Clearing before the test also removes entries left by an earlier run that stopped
            // before Dispose.
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\Barracuda\ngadmin\" + RecentSessions.SectionName, false);
        }

        public void Dispose()
        {
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\Barracuda\ngadmin\" + RecentSessions.SectionName, false);
        }

        private static RecentSessions Fresh()
        {
            // A new instance reads the section as it stands, which is how the tests check what was
            // persisted.
            return (RecentSessions)Activator.CreateInstance(typeof(RecentSessions), true);
        }

        private static SessionInformation Login(string server, SessionMode mode, string user)
        {
            // The description is derived from the server, so a reload can be checked against a
            // known text.
            return new SessionInformation(1, server, mode, server + " unit", true, user);
        }

        [Fact]
        public void LoginsGoToTheTopOfTheDefaultGroupAndSurviveAReload()
        {
            RecentSessions store = Fresh();
            int changes = 0;
            store.RecentSessionRegistryChangedEvent += () => changes++;

            store.AppendSession(Login("10.0.0.1", SessionMode.Box, "root"));
            store.AppendSession(Login("10.0.0.2", SessionMode.CC, "admin"));
            store.AppendSession(Login("10.0.0.1", SessionMode.Box, "root"));

            RecentSessions.SessionGroup group = store.GetSessionGroups.Single();
            Assert.True(group.IsDefault);
            Assert.Equal(new[] { "10.0.0.1", "10.0.0.2" }, group.Sessions.Select(s => s.Server));
            Assert.Equal(3, changes);

            RecentSessions reloaded = Fresh();
            Assert.Equal(new[] { "10.0.0.1", "10.0.0.2" }, reloaded.GetSessionGroups.Single().Sessions.Select(s => s.Server));
            Assert.Equal("10.0.0.1 unit", reloaded.GetSessionGroups.Single().Sessions.First().Desc);
            // Only the CC login is listed for that mode.
            Assert.Equal(new[] { "10.0.0.2" }, reloaded.GetUpdatedListForMode(SessionMode.CC).Select(s => s.Server));
        }

        [Fact]
        public void SessionsMoveWithinTheirGroupAndTheDefaultGroupStays()
        {
            RecentSessions store = Fresh();
            store.AppendSession(Login("10.0.0.1", SessionMode.Box, "root"));
            store.AppendSession(Login("10.0.0.2", SessionMode.Box, "root"));
            store.AppendSession(Login("10.0.0.3", SessionMode.Box, "root"));
            RecentSessions.SessionGroup main = store.GetSessionGroups.Single();
            SessionInformation first = main.Sessions.Last();

            store.MoveSessionBelowOtherSession(first, main.Sessions.First());
            Assert.Equal(new[] { "10.0.0.3", "10.0.0.1", "10.0.0.2" }, main.Sessions.Select(s => s.Server));

            RecentSessions reloaded = Fresh();
            Assert.Equal(new[] { "10.0.0.3", "10.0.0.1", "10.0.0.2" }, reloaded.GetSessionGroups.Single().Sessions.Select(s => s.Server));

            // A new SessionInformation with the same server, mode and user is enough to identify
            // the entry to remove.
            store.RemoveSingleEntry(Login("10.0.0.2", SessionMode.Box, "root"));
            store.RemoveGroup(main);
            // Two sessions remain in the same group object: one entry is gone, and RemoveGroup
            // left the default group and its sessions in place.
            Assert.Equal(2, main.Sessions.Count());
        }
    }
}
