/*
 * Builds a hub SceneContext whose installer binds a SceneContextLoader into every sub-container,
 * together with a transitioner driven by a curtain view, and a SceneContextMonoLoader that loads
 * "Menu" on Start. The test then walks child, sibling and ancestor loads, checking through the
 * SceneContextRegistry whose container is each loaded scene's parent, and that loading a scene
 * already loaded changes nothing. The curtain's OnVisibleChange log records each show and hide of
 * the transition.
 */
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using TalreLin.SceneFieldUtility;
using TalreLin.Transitions;
using TalreLin.Zenject.SceneContextHierarchy;
using UnityEngine;
using UnityEngine.SceneManagement;
using valrovia.ViewSystem;
using Xunit;
using Zenject;
using static Start.Scenes;

namespace Tests
{
    public class P4_SceneContextTests
    {
        // As 012's SceneContextHierarchyScriptableInstaller binds the loader, with the scene's transition.
        class HierarchyInstaller : MonoInstaller
        {
            public ViewTransitioner transitioner;

            public override void InstallBindings()
            {
                // CopyIntoAllSubContainers gives every child context its own loader, so Menu's and
                // Game's containers can resolve ISceneContextLoader and load relative to
                // themselves.
                Container.BindInterfacesAndSelfTo<SceneContextLoader>().AsSingle().CopyIntoAllSubContainers();
                // The transitioner is bound only in the hub; child containers resolve it through
                // their parent, as the Menu check below shows.
                Container.BindInstance<ITransitioner>(transitioner);
            }
        }

        static SceneContext Context(string contract = null)
        {
            var context = Object("SceneContext").AddComponent<SceneContext>();
            // A contract name lets a descendant find this context by name, as
            // LoadSceneInAncestorContext does with "hub".
            if (contract != null) context.ContractNames = new[] { contract };
            return context;
        }

        [Fact]
        public void P4_SceneContext_LoadsChildSiblingAndAncestorContexts()
        {
            SceneContext hub = null;
            SceneContextMonoLoader monoLoader = null;
            var shown = new List<bool>();
            Play.Scene(() =>
            {
                hub = Context("hub");
                GameObject curtain = Object("Curtain");
                var view = curtain.AddComponent<View>();
                view.InvisibleOnStart = true;
                view.OnVisibleChange = v => shown.Add(v.Visible);
                var installer = hub.gameObject.AddComponent<HierarchyInstaller>();
                // Set returns the component it set, so the transitioner is wired to the view and
                // kept by the installer in one step.
                installer.transitioner = Set(curtain.AddComponent<ViewTransitioner>(), "view", view);
                hub.Installers = new[] { installer };
                var sceneToLoad = Set(new SceneField(), "sceneName", "Menu");
                monoLoader = Object("Loader").AddComponent<SceneContextMonoLoader>();
                // Loading starts from the component's Start, with the curtain shown over it.
                Set(monoLoader, "settings", new SceneContextMonoLoader.Settings { transitionEnabled = true, loadOnEvent = SceneContextMonoLoader.LoadEvent.Start, sceneToLoad = sceneToLoad });
            });
            // Each registered scene builds a plain SceneContext with no contract.
            Host.RegisterScene("Menu", () => Context());
            Host.RegisterScene("Game", () => Context());
            var registry = hub.Container.Resolve<SceneContextRegistry>();
            // The lookup gives null once a scene is unloaded, as the check after the sibling load
            // relies on.
            SceneContext Loaded(string scene) => registry.TryGetSceneContextForScene(scene);

            // From the scene component: Menu, a child of the hub, behind the curtain.
            Assert.True(Host.RunUntil(() => monoLoader.IsLoaded, 600));
            // One show then one hide: the curtain covered the Menu load exactly once.
            Assert.Equal(new[] { true, false }, shown);
            Assert.Equal(new[] { hub.Container }, Loaded("Menu").Container.ParentContainers);
            Assert.NotNull(Loaded("Menu").Container.Resolve<ITransitioner>());

            // A single sibling load replaces Menu under the hub, and keeps the hub.
            var menuLoader = Loaded("Menu").Container.Resolve<ISceneContextLoader>();
            // A Single sibling load unloads Menu, yet the hub's scene stays loaded and Game gets
            // the hub as its parent.
            var gameLoader = Play.Await(menuLoader.LoadSceneAsync("Game", new LoadSceneParameters(LoadSceneMode.Single), LoadSceneRelationship.Sibling), 600);
            Assert.Null(Loaded("Menu"));
            Assert.True(hub.gameObject.scene.isLoaded);
            Assert.Same(Loaded("Game"), gameLoader.Context);
            Assert.Equal(new[] { hub.Container }, Loaded("Game").Container.ParentContainers);

            // Through the ancestor named by its contract: Menu comes back beside Game.
            Play.Await(gameLoader.LoadSceneInAncestorContext("hub", "Menu", new LoadSceneParameters(LoadSceneMode.Additive), LoadSceneRelationship.Child), 600);
            // The Additive mode leaves Game loaded next to the returning Menu.
            Assert.NotNull(Loaded("Game"));
            Assert.Equal(new[] { hub.Container }, Loaded("Menu").Container.ParentContainers);

            // The component skips a scene that is loaded already: no second Menu, no transition.
            int scenes = SceneManager.sceneCount;
            // ContinueWith turns the untyped load into one with a value, which is what Play.Await
            // takes here.
            Play.Await(monoLoader.LoadAsync().ContinueWith(() => 0), 600);
            Assert.Equal(scenes, SceneManager.sceneCount);
            // Still two entries: the skipped load ran no transition.
            Assert.Equal(2, shown.Count);
        }
    }
}
