using System.IO;
using UnityEngine.StandIn;
using VirtualStudio3.Host;
using VirtualStudio3.Project3;
using VirtualStudio3.Scenes3;
using Xunit;

namespace VirtualStudio3.Tests
{
    public class EditorJobsTests
    {
        [Fact]
        public void OpeningAProjectLoadsItIntoTheEditor()
        {
            using var session = new StartupSession(scene: Scenes.ProjectsManager);
            session.OpenInEditor("Studio Test");
            for (int i = 0; i < 30; i++) session.Frame();

            Assert.Equal(Scenes.Editor, Engine.ActiveScene);
            Assert.Contains("UiMainMenu3/textProjectName: Studio Test", session.Show());
            Assert.DoesNotContain("Loading project", session.Show());
        }
    }
}
