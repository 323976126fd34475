/*
 * Builds GUI element trees and Timeline playable graphs by hand and checks what they produce. The
 * layout test nests a horizontal row in a vertical group and measures each with CalculateBounds
 * over the same 300 by 400 area. The playable tests register names on a PlayableDirector and make
 * it the graph's resolver, so each asset's ExposedReference finds its object. They create every
 * asset's playable on one graph, then play or evaluate it. The checks cover the image alpha and
 * canvas state, the destroyed object, the animator state and the notification heard.
 */
using System.Collections.Generic;
using DallaVo.NotificationManagement;
using DallaVo.Gui;
using DallaVo.Timeline;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>The immediate-mode GUI elements' layout and the Timeline playables, as a caller builds them.</summary>
    public class GuiTimelineTests
    {
        [Fact]
        public void GroupsStackTheirElementsDownOrAcross()
        {
            World.Fresh();
            var area = new GuiPositioning(0f, 0f, 300f, 400f);
            var vertical = new GuiElementVerticalGroup();
            var first = GuiElementLabel.Create(vertical, new GuiFormat(new GUIContent("first")));
            var row = GuiElementHorizontalGroup.Create(vertical);
            GuiElementButton.Create(row, new GuiFormat("left", GUI.skin.button, GuiPadding.zero, GuiAlignment.FixedWidth(120f)), () => { });
            GuiElementToggle.Create(row, new GuiFormat("right", GUI.skin.toggle, GuiPadding.zero, GuiAlignment.FixedWidth(100f)), true);

            float firstHeight = first.CalculateBounds(new GuiPositioning(area)).height;
            Rect rowBounds = row.CalculateBounds(new GuiPositioning(area));
            Rect bounds = vertical.CalculateBounds(new GuiPositioning(area));

            Assert.True(firstHeight > 0f && rowBounds.height > 0f);
            // The row's width is the sum of its fixed widths, 120 + 100 = 220, with zero padding
            // on both.
            Assert.Equal(220f, rowBounds.width, 3);
            // The vertical group's height is the sum of its children's heights, while its width
            // fills the whole 300 of the area.
            Assert.Equal(firstHeight + rowBounds.height, bounds.height, 3);
            Assert.Equal(300f, bounds.width, 3);
        }

        [Fact]
        public void PlayablesFadeTheirImageAndDestroyTheirObjects()
        {
            World.Fresh();
            var director = new GameObject("Director").AddComponent<PlayableDirector>();
            var image = new GameObject("Fade").AddComponent<Image>();
            image.transform.SetParent(new GameObject("FadeCanvas").transform, false);
            var doomed = new GameObject("Doomed");
            // These names match the exposedName values the assets use below. The director resolves
            // them once it is set as the graph's resolver.
            director.SetReferenceValue("fade", image);
            director.SetReferenceValue("doomed", doomed);
            PlayableGraph graph = PlayableGraph.Create();
            graph.SetResolver(director);

            var fade = ScriptableObject.CreateInstance<FadeToBlackPlayableAsset>();
            fade.fadeType = FadeToBlackPlayableAsset.FadeType.FadeToBlack;
            fade.sourceColor = Color.clear;
            fade.destinationColor = Color.black;
            fade.fadeUi = new ExposedReference<Image> { exposedName = "fade" };
            Playable fadePlayable = fade.CreatePlayable(graph, director.gameObject);
            // With a 2 s duration, evaluating 1 s puts the fade halfway. Alpha goes from 0 (clear)
            // toward 1 (black), giving 0.5.
            fadePlayable.SetDuration(2.0);
            var destroy = ScriptableObject.CreateInstance<DestroyObjectsPlayableAsset>();
            destroy.objectsToDestroy = new List<DestroyObjectsPlayableAsset.ObjectRef>
            {
                new DestroyObjectsPlayableAsset.ObjectRef { objectReference = new ExposedReference<GameObject> { exposedName = "doomed" } },
            };
            destroy.CreatePlayable(graph, director.gameObject);

            graph.Play();
            graph.Evaluate(1f);
            // One frame is stepped before checking doomed, which is tested with == null as Unity
            // reports for destroyed objects.
            World.Frames(1);

            Assert.Equal(0.5f, image.color.a, 2);
            // The fade image's canvas parent stays active while the graph plays and becomes
            // inactive once it stops.
            Assert.True(image.transform.parent.gameObject.activeSelf);
            Assert.True(doomed == null);

            graph.Stop();
            Assert.False(image.transform.parent.gameObject.activeSelf);
        }

        private class Listener : INotificationListener { }

        /// <summary>
        /// An empty subclass, so the registered scene has a concrete SceneInitialiser component to
        /// add.
        /// </summary>
        private class CutsceneInitialiser : DallaVo.Hierarchy.SceneInitialiser { }

        [Fact]
        public void PlayablesSetAnimatorStatesAndTriggerTheTimelineNotification()
        {
            World.Fresh();
            CutsceneInitialiser initialiser = null;
            // The scene factory keeps the initialiser it creates, for the trigger asset to
            // resolve. The test then steps five frames after LoadScene.
            Engine.RegisterScene("Cutscene", () => initialiser = new GameObject("Initialiser").AddComponent<CutsceneInitialiser>());
            UnityEngine.SceneManagement.SceneManager.LoadScene("Cutscene");
            World.Frames(5);
            var director = new GameObject("Director").AddComponent<PlayableDirector>();
            var animator = new GameObject("Actor").AddComponent<Animator>();
            // Starts inactive: the state playable has to activate it as well as play Bow.
            animator.gameObject.SetActive(false);
            director.SetReferenceValue("actor", animator);
            director.SetReferenceValue("initialiser", initialiser);
            PlayableGraph graph = PlayableGraph.Create();
            graph.SetResolver(director);
            var state = ScriptableObject.CreateInstance<SetAnimatorStatePlayableAsset>();
            state.animatorStates = new List<SetAnimatorStatePlayableAsset.AnimatorStateReference>
            {
                new SetAnimatorStatePlayableAsset.AnimatorStateReference { animator = new ExposedReference<Animator> { exposedName = "actor" }, stateName = "Bow" },
            };
            state.CreatePlayable(graph, director.gameObject);
            var heard = new List<NotificationTimelineStart>();
            // Listener is an empty INotificationListener, passed as the owner of this
            // subscription.
            initialiser.NotificationManager.Listen<NotificationTimelineStart>(new Listener(), notification => heard.Add(notification));
            var trigger = ScriptableObject.CreateInstance<NotificationTriggerPlayableAsset>();
            trigger.initialiser = new ExposedReference<DallaVo.Hierarchy.SceneInitialiser> { exposedName = "initialiser" };
            trigger.notification = NotificationTriggerPlayableAsset.NotificationType.TimelineStart;
            trigger.CreatePlayable(graph, director.gameObject);

            // Play alone, with no Evaluate call, is expected to set the animator state and send
            // the notification.
            graph.Play();

            Assert.True(animator.gameObject.activeSelf);
            Assert.Contains("Bow", animator.StatesPlayed);
            // Exactly one TimelineStart notification must reach the initialiser's
            // NotificationManager.
            Assert.Single(heard);
        }
    }
}
