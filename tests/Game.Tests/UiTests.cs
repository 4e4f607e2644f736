/*
 * Drives the running game through its main menu and checks what the screen shows, which buttons
 * are enabled, the quit dialog, and how each input mode maps to enabled action maps and cursor
 * state. Each test opens a GameRun, waits in AtMainMenu until the menu is the host's only child,
 * then acts through text commands to Do and polls with Until. Helpers read elements and services
 * from the current GameApp. Maps condenses input mode, enabled maps and cursor into one string
 * that assertions compare.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Modules.Application;
using Game.Modules.Core.State;
using Game.Modules.Input;
using Game.Modules.UI.Common;
using Game.Modules.UI.MainMenu;
using Unity.AppUI.UI;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UIElements;
using Xunit;
using Mode = Game.Modules.Input.InputService.InputMode;

namespace Game.Tests
{
    public class UiTests
    {
        static T Q<T>(string name) where T : VisualElement => GameApp.current.rootVisualElement.Q<T>(name);
        static T Service<T>() where T : class => GameApp.current.services.GetRequiredService<T>();
        /// <summary>
        /// Casts the registered provider to InputService so tests can set Mode directly; a provider
        /// of another type would throw InvalidCastException here.
        /// </summary>
        static InputService Input => (InputService)Service<IInputProvider>();

        static GameRun AtMainMenu()
        {
            var game = new GameRun();
            // The menu animates in over the default background, which goes when the animation ends.
            game.Until(() => Q<ScreenView>("ScreenHost") is { CurrentViewItem: MainMenuView } h && h.hierarchy.childCount == 1, "the main menu");
            return game;
        }

        /// <summary>
        /// Maps are listed in the fixed order UI, Session, Gameplay, and only when enabled, so at
        /// the menu this yields "UI [UI] None True" and in a session "Gameplay [Session,Gameplay]
        /// Locked False".
        /// </summary>
        static string Maps() => $"{Input.Mode} [{string.Join(",", new[] { "UI", "Session", "Gameplay" }.Where(m => InputSystem.actions.FindActionMap(m).enabled))}] {Cursor.lockState} {Cursor.visible}";

        [Fact]
        public void StartShowsTheMainMenuWithTheDefaultPortAndAFreeCursor()
        {
            using var game = AtMainMenu();
            var host = Q<ScreenView>("ScreenHost");
            Assert.Same(host, host.CurrentViewItem.parent);
            Assert.Equal(7979, Q<IntField>("PortField").value);
            var screen = game.Screen;
            foreach (var item in new[] { "IntField #PortField value=\"7979\"", "Button #StartButton title=\"Start\"", "TextField #AddressField",
                         "Button #ConnectButton title=\"Connect\"", "Button #SettingsButton title=\"Settings\"", "Button #QuitButton title=\"Quit\"" })
                Assert.Contains(item, screen);
            Assert.Equal("UI [UI] None True", Maps());
        }

        [Fact]
        public void StartIsEnabledOnlyForAValidPort()
        {
            using var game = AtMainMenu();
            var start = Q<Button>("StartButton");
            // Boundary cases: 0 is rejected, 65535 is the highest accepted value, and 70000 lies
            // past it.
            foreach (var (port, valid) in new[] { ("0", false), ("7000", true), ("70000", false), ("65535", true) })
            {
                game.Do($"type PortField {port}");
                Assert.True(valid == start.enabledInHierarchy, port);
            }
        }

        [Fact]
        public void ConnectFollowsTheAddressAsItIsTyped()
        {
            using var game = AtMainMenu();
            var connect = Q<Button>("ConnectButton");
            // Cases cover an at-sign, too many colons, port 0, a bare host name and a bracketed
            // IPv6 literal with a port.
            foreach (var (address, valid) in new[] { ("user@host", false), ("127.0.0.1:7979", true), ("a:b:c", false),
                         ("localhost", true), ("host:0", false), ("[::1]:7979", true) })
            {
                game.Do($"type AddressField {address}");
                Assert.True(valid == connect.enabledInHierarchy, address);
            }
        }

        [Fact]
        public void QuitAsksFirstThenQuits()
        {
            using var game = AtMainMenu();
            var quit = Q<Button>("QuitButton");
            game.Do("click QuitButton");
            Assert.Contains("AlertDialog title=\"Quit\"", game.Screen);
            // While the dialog is open, neither the menu view (found by type) nor its Quit button
            // may be enabled.
            Assert.False(Q<MainMenuView>(null).enabledInHierarchy || quit.enabledInHierarchy);
            game.Do("click Cancel");
            // Polled rather than asserted at once, so a close that finishes on a later frame still
            // passes.
            game.Until(() => !game.Screen.Contains("AlertDialog"), "the dialog to close");
            Assert.True(quit.enabledInHierarchy);
            Assert.False(PlayerLoop.QuitRequested);
            game.Do("click QuitButton");
            game.Do("click Confirm");
            game.Until(() => PlayerLoop.QuitRequested, "the quit");
        }

        [Fact]
        public void EachStatusGivesItsMapsAndCursor()
        {
            using var game = AtMainMenu();
            var seen = new List<string>();
            // Snapshots the maps at each status change, so the transient StoppingSession state can
            // be checked after the session has stopped.
            Service<IStateProvider<ApplicationState>>().Changed += s => seen.Add($"{s.Status}: {Maps()}");
            Assert.Equal("UI [UI] None True", Maps());

            game.Do($"type PortField {GameRun.FreePort()}");
            game.Do("click StartButton");
            game.Until(() => Input.Mode == Mode.Gameplay, "the session");
            Assert.Equal("Gameplay [Session,Gameplay] Locked False", Maps());

            // The controller never sets GameplayUI: set on the app's service, it keeps gameplay for non-pointer devices.
            Input.Mode = Mode.GameplayUI;
            Assert.Equal("GameplayUI [UI,Gameplay] None True", Maps());
            // In GameplayUI the Gameplay map is limited to the keyboard; the null at the end shows
            // that the limit is lifted.
            var devices = InputSystem.actions.FindActionMap("Gameplay").devices;
            Assert.Contains(Keyboard.current, devices);
            Assert.DoesNotContain(Mouse.current, devices);
            Input.Mode = Mode.Gameplay;

            // The returned value is discarded; completion is detected through the recorded
            // statuses instead.
            _ = Service<ApplicationController>().StopSession();
            game.Until(() => seen.LastOrDefault()?.StartsWith("Idle") == true, "the session to stop");
            // While stopping, no map is enabled and the cursor is still locked.
            Assert.Contains("StoppingSession: None [] Locked False", seen);
            Assert.Equal("UI [UI] None True", Maps());
            Assert.Null(InputSystem.actions.FindActionMap("Gameplay").devices);
        }

        [Fact]
        public void ModesChangeWithNoMouseConnected()
        {
            using var game = AtMainMenu();
            // With the mouse gone, switching from None back to UI must still enable the UI map and
            // free the cursor.
            InputSystem.RemoveDevice(Mouse.current);
            Input.Mode = Mode.None;
            Input.Mode = Mode.UI;
            Assert.Equal("UI [UI] None True", Maps());
        }
    }
}
