/*
 * A container that swaps one child view for another with a short animation. SwitchTo places the
 * new view either in front of or behind the current one and animates whichever is in front. When
 * the animation completes, it removes the old view, runs the IScreenViewItem OnExit and OnEnter
 * hooks and disposes the old view if it is IDisposable. While an animation runs, input events are
 * stopped in the trickle-down phase so the views cannot be used mid-transition.
 */
using System;
using Unity.AppUI.UI;
using UnityEngine;
using UnityEngine.UIElements;
using UnityEngine.UIElements.Experimental;

namespace Game.Modules.UI.Common;

[UxmlElement]
public partial class ScreenView : BaseVisualElement
{
    public enum SwitchMode
    {
        InstantReplace,
        OpenNew,
        CloseCurrent,
        FadeInNew,
        FadeOutCurrent,
    }

    public VisualElement CurrentViewItem { get; private set; }

    public ScreenView()
    {
        usageHints = UsageHints.GroupTransform;
        focusable = true;
        // Focusable, but the negative tab index keeps it out of sequential tab navigation.
        tabIndex = -1;
    }

    public void SwitchTo(VisualElement item, SwitchMode mode = SwitchMode.OpenNew, Action onComplete = null)
    {
        // A new switch stops any running one, so only one transition animates at a time.
        _currentAnimation?.Stop();

        VisualElement toFront, toBack;
        var previousItem = CurrentViewItem;

        // These modes put the new view on top and animate it in; the other modes insert it at
        // index 0, behind the current view, and animate the current view out.
        if (mode is SwitchMode.InstantReplace or SwitchMode.OpenNew or SwitchMode.FadeInNew)
        {
            toFront = item;
            toBack = previousItem;
            Add(item);
        }
        else
        {
            toFront = previousItem;
            toBack = item;
            Insert(0, item);
        }

        // Set before the animation starts, so callers see the new view as current right away.
        CurrentViewItem = item;
        (previousItem as IScreenViewItem)?.OnExiting();
        (item as IScreenViewItem)?.OnEntering();

        var animation = mode switch
        {
            SwitchMode.OpenNew => ScaleDownFadeInAnimation,
            SwitchMode.CloseCurrent => ScaleUpFadeOutAnimation,
            SwitchMode.FadeInNew => FadeInAnimation,
            SwitchMode.FadeOutCurrent => FadeOutAnimation,
            _ => NoneAnimation,
        };

        if (toBack != null)
        {
            // Resets a view that a stopped animation may have left partly faded.
            toBack.style.opacity = 1;
        }

        _currentAnimation = toFront?.experimental.animation
            .Start(0, 1, animation.durationMs, animation.callback)
            .Ease(animation.easing)
            .OnCompleted(() =>
            {
                if (previousItem != null)
                {
                    Remove(previousItem);
                    (previousItem as IScreenViewItem)?.OnExit();
                    (previousItem as IDisposable)?.Dispose();
                }

                (item as IScreenViewItem)?.OnEnter();
                if (!_currentAnimation.isRunning)
                {
                    _currentAnimation = null;
                }

                onComplete?.Invoke();
            });
    }

    [EventInterest(EventInterestOptions.AllEventTypes)]
    protected override void HandleEventTrickleDown(EventBase evt)
    {
        // Keyboard, pointer, mouse and navigation input is swallowed while a transition runs; all
        // other events pass through.
        var shouldStopEvent = _currentAnimation?.isRunning ?? false;
        var shouldBeFiltered = evt is IKeyboardEvent or IPointerEvent or IMouseEvent or INavigationEvent;

        if (shouldStopEvent && shouldBeFiltered)
        {
            focusController?.IgnoreEvent(evt);
            evt.StopImmediatePropagation();
        }
        else
        {
            base.HandleEventTrickleDown(evt);
        }
    }

    private ValueAnimation<float> _currentAnimation;

    /// <summary>
    /// Zero duration with full opacity, used for InstantReplace.
    /// </summary>
    private static readonly AnimationDescription NoneAnimation = new AnimationDescription()
    {
        easing = Easing.Linear,
        durationMs = 0,
        callback = (v, f) => { v.style.opacity = 1; },
    };

    private static readonly AnimationDescription ScaleDownFadeInAnimation = new AnimationDescription()
    {
        easing = Easing.OutCubic,
        durationMs = 150,
        callback = (v, f) =>
        {
            // With OutCubic easing, f runs from 0 to 1: scale is 1.2 at f=0, 1.1 at f=0.5 and 1.0
            // at f=1, while opacity rises with f.
            var scale = 1.2f - f * 0.2f;
            v.style.scale = new StyleScale(new Scale(new Vector3(scale, scale, 1)));
            v.style.opacity = f;
        },
    };

    private static readonly AnimationDescription ScaleUpFadeOutAnimation = new AnimationDescription()
    {
        easing = Easing.OutCubic,
        durationMs = 150,
        callback = (v, f) =>
        {
            // Mirror of the opening animation: scale grows from 1 to 1.2 while opacity falls from
            // 1 to 0.
            var scale = 1 + f * 0.2f;
            v.style.scale = new StyleScale(new Scale(new Vector3(scale, scale, 1)));
            v.style.opacity = 1 - f;
        },
    };

    private static readonly AnimationDescription FadeInAnimation = new AnimationDescription()
    {
        easing = Easing.OutCubic,
        durationMs = 500,
        callback = (v, f) => { v.style.opacity = f; },
    };

    private static readonly AnimationDescription FadeOutAnimation = new AnimationDescription()
    {
        easing = Easing.OutCubic,
        durationMs = 500,
        callback = (v, f) => { v.style.opacity = 1 - f; },
    };
}
