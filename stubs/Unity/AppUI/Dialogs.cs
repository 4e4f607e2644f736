// Stand-in for Unity.AppUI.UI alert dialogs and modals (a layer above the app's content on the panel).
using System;
using UnityEngine.UIElements;

namespace Unity.AppUI.UI
{
    public enum AlertSemantic { Default, Information, Warning, Error, Destructive, Success, Confirmation }

    public enum DismissType { Manual, Action, Cancel, OutOfBounds, Consecutive, Timeout }

    public partial class AlertDialog : BaseVisualElement
    {
        readonly VisualElement _buttons = new VisualElement { name = "appui-dialog__buttongroup" };
        /// <summary>
        /// In this stub _secondary is never assigned, because there is no SetSecondaryAction. The
        /// library's AlertDialog offers a secondary action as well.
        /// </summary>
        Button _primary, _secondary, _cancel;
        AlertSemantic _variant;

        public AlertDialog()
        {
            AddToClassList("appui-dialog");
            hierarchy.Add(_buttons);
        }

        /// <summary>
        /// This stub only stores title and description and never shows them. The library's
        /// AlertDialog displays them in the dialog's heading and body.
        /// </summary>
        public string title { get; set; }
        public string description { get; set; }

        public AlertSemantic variant
        {
            get => _variant;
            set
            {
                RemoveFromClassList("appui-dialog--" + _variant.ToString().ToLowerInvariant());
                _variant = value;
                AddToClassList("appui-dialog--" + value.ToString().ToLowerInvariant());
            }
        }

        public void SetPrimaryAction(int actionId, string title, Action action = null)
        {
            SetAction(ref _primary, actionId, "appui-dialog__primary-action", title, action, DismissType.Action);
        }

        public void SetCancelAction(int actionId, string title, Action action = null)
        {
            SetAction(ref _cancel, actionId, "appui-dialog__cancel-action", title, action, DismissType.Cancel);
        }

        void SetAction(ref Button slot, int actionId, string buttonName, string title, Action action, DismissType dismissType)
        {
            slot?.RemoveFromHierarchy();
            var button = new Button { name = buttonName, title = title, userData = actionId };
            button.clicked += () =>
            {
                try { action?.Invoke(); }
                finally { Close(dismissType); }
            };
            slot = button;
            // Cancel sits first, then secondary, then primary.
            _buttons.Clear();
            if (_cancel != null) _buttons.Add(_cancel);
            if (_secondary != null) _buttons.Add(_secondary);
            if (_primary != null) _buttons.Add(_primary);
        }

        internal void Cancel()
        {
            if (_cancel != null) SendClick(_cancel);
            else Close(DismissType.Cancel);
        }

        static void SendClick(VisualElement target)
        {
            using (var evt = ClickEvent.GetPooled())
            {
                evt.target = target;
                target.SendEvent(evt);
            }
        }

        void Close(DismissType dismissType)
        {
            for (var e = parent; e != null; e = e.parent)
                if (e is ModalLayer layer) { layer.modal.Dismiss(dismissType); return; }
            RemoveFromHierarchy();
        }
    }

    internal sealed partial class ModalLayer : BaseVisualElement
    {
        internal readonly Modal modal;
        internal ModalLayer(Modal modal) { this.modal = modal; }
    }

    public partial class Modal
    {
        readonly ModalLayer _layer;
        Focusable _previousFocus;

        readonly VisualElement referenceView, contentView;
        bool isShown;

        public event Action<Modal, DismissType> dismissed;

        Modal(VisualElement referenceView, VisualElement content)
        {
            this.referenceView = referenceView;
            contentView = content ?? throw new ArgumentNullException(nameof(content));
            _layer = new ModalLayer(this) { name = "appui-modal", focusable = true, tabIndex = -1 };
            _layer.AddToClassList("appui-modal");
            _layer.Add(content);
            _layer.RegisterCallback<NavigationCancelEvent>(OnNavigationCancel);
        }

        public static Modal Build(VisualElement referenceView, VisualElement content) => new Modal(referenceView, content);

        public void Show()
        {
            if (isShown) return;
            isShown = true;
            UIRuntime.Root.Add(_layer);
            _layer.StretchToParentSize();
            _previousFocus = _layer.focusController?.focusedElement;
            _layer.Focus();
        }

        public void Dismiss(DismissType reason = DismissType.Manual)
        {
            if (!isShown) return;
            isShown = false;
            _layer.RemoveFromHierarchy();
            var previous = _previousFocus as VisualElement;
            _previousFocus = null;
            dismissed?.Invoke(this, reason);
            // Unless a dismissed handler moved it, focus goes back to where it was before the modal,
            // or else to the closest focusable element from the reference view up.
            if (UIRuntime.Root.focusController?.focusedElement != null) return;
            if (previous is { canGrabFocus: true }) { previous.Focus(); return; }
            for (var e = referenceView; e != null; e = e.parent)
                if (e.canGrabFocus) { e.Focus(); return; }
        }

        void OnNavigationCancel(NavigationCancelEvent evt)
        {
            evt.StopPropagation();
            if (contentView is AlertDialog dialog) dialog.Cancel();
            else Dismiss(DismissType.Cancel);
        }
    }
}
