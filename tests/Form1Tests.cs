/*
 * Tests Form1 by driving it as a user would under Mono's Windows Forms, with the card's readings
 * supplied through the PXI8305_AI environment variable. Each test gets a freshly shown form.
 * MessagesOf captures the message boxes that an action opens. WaitForReadings pumps messages until
 * the timer fills the channel boxes or stops.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Sys;
using Xunit;

// Drives Form1 as a user would, under Mono's Windows Forms: the window is shown, its buttons are
// clicked and the timer's ticks come from the message loop.
public class Form1Tests : IDisposable {

    /// <summary>
    /// xUnit builds one instance per test, so each test starts with its own new form.
    /// </summary>
    readonly Form1 form = new Form1();

    public Form1Tests() {
        // Each value belongs to one channel, and the readings expected below lie close to these
        // four.
        Environment.SetEnvironmentVariable("PXI8305_AI", "1500,-2000,0,3300");
        form.Show();
    }

    public void Dispose() {
        form.Dispose();
        // The variable is cleared so that this setting does not carry into the next test.
        Environment.SetEnvironmentVariable("PXI8305_AI", null);
    }

    // Runs the action and closes each message box that it opens, returning their texts; fails once
    // there are more than ten. Mono's message box is a modal form that keeps its text in the field
    // msgbox_text.
    static List<string> MessagesOf(Action action) {
        var messages = new List<string>();
        // The modal box runs its own message loop, so this timer's ticks still arrive while the
        // action waits on it.
        using (var closer = new Timer { Interval = 50 }) {
            closer.Tick += (s, e) => {
                // The forms are copied with ToList first, because closing a form changes
                // Application.OpenForms during the loop.
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList()) {
                    messages.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
                    box.Close();
                }
                if (messages.Count > 10) {
                    throw new InvalidOperationException("Message boxes keep opening: " + messages[0]);
                }
            };
            closer.Start();
            action();
        }
        return messages;
    }

    string[] WaitForReadings() {
        var deadline = DateTime.Now.AddSeconds(10);
        // Waits until CH3 has text, the timer is off, or ten seconds pass, and DoEvents lets the
        // timer's Tick run meanwhile.
        while (form.TextBox_CH3.Text == "" && form.Timer_AD.Enabled && DateTime.Now < deadline) {
            Application.DoEvents();
        }
        return new[] { form.TextBox_CH0.Text, form.TextBox_CH1.Text, form.TextBox_CH2.Text, form.TextBox_CH3.Text };
    }

    [Fact]
    public void OpensOnFirstRangeWithOnlyStartEnabled() {
        Assert.Equal("PXI8305_AD_HALF", form.Text);
        Assert.Equal(0, form.Combo_InputRange.SelectedIndex);
        Assert.Equal("0. -10V  ～ +10V", form.Combo_InputRange.Text);
        Assert.True(form.BtnStart.Enabled);
        Assert.False(form.Button_Stop.Enabled);
    }

    [Fact]
    public void StartEnablesStopAndTimer() {
        form.BtnStart.PerformClick();
        Assert.False(form.BtnStart.Enabled);
        Assert.True(form.Button_Stop.Enabled);
        Assert.True(form.Timer_AD.Enabled);
    }

    [Fact]
    public void StartWithoutCardShowsErrorAndChangesNothing() {
        // Without the variable the card cannot be opened, so Start reports the create error.
        Environment.SetEnvironmentVariable("PXI8305_AI", null);
        Assert.Equal(new[] { "PXI8305_CreateDevice Error.." }, MessagesOf(form.BtnStart.PerformClick));
        Assert.True(form.BtnStart.Enabled);
        Assert.False(form.Button_Stop.Enabled);
        Assert.False(form.Timer_AD.Enabled);
    }

    [Fact]
    public void TickShowsChannelsInMillivoltsForEachRange() {
        // There is one row per range index from 0 to 4, and each row gives CH0 to CH3 as the boxes
        // show them.
        var expected = new[] {
            new[] { "1499.02", "-1999.51", "0", "3300.78" },
            new[] { "1500.24", "-1999.51", "0", "3299.56" },
            new[] { "1500.24", "-2000.12", "0", "2499.39" },
            new[] { "1500.24", "0", "0", "3299.56" },
            new[] { "1500.24", "0", "0", "3300.17" },
        };
        for (int range = 0; range < expected.Length; range++) {
            form.Combo_InputRange.SelectedIndex = range;
            foreach (var box in new[] { form.TextBox_CH0, form.TextBox_CH1, form.TextBox_CH2, form.TextBox_CH3 }) {
                // The boxes are emptied so that WaitForReadings waits for this range's tick
                // instead of returning the previous range's text.
                box.Text = "";
            }
            form.BtnStart.PerformClick();
            Assert.Equal(expected[range], WaitForReadings());
            form.Button_Stop.PerformClick();
        }
    }

    [Fact]
    public void StatusErrorShowsOnceAndStopsTimer() {
        form.BtnStart.PerformClick();
        // The variable is removed after Start, so the timer's next tick fails on the status call
        // instead.
        Environment.SetEnvironmentVariable("PXI8305_AI", null);
        // Exactly one message shows the error is not repeated on later ticks, and WaitForReadings
        // returns because the timer is off.
        Assert.Equal(new[] { "PXI8305_GetDevStatusProAD Error.." }, MessagesOf(() => WaitForReadings()));
        Assert.False(form.Timer_AD.Enabled);
        Assert.Equal("", form.TextBox_CH0.Text);
    }

    [Fact]
    public void TypedRangeShowsRangeError() {
        // Typing into the list leaves no item selected, as Mono's ComboBox does on a key press.
        form.Combo_InputRange.SelectedIndex = -1;
        form.Combo_InputRange.Text = "7";
        form.BtnStart.PerformClick();
        Assert.Equal(new[] { "量程选择错误...." }, MessagesOf(() => WaitForReadings()));
    }

    [Fact]
    public void StopTurnsTimerOffAndEnablesStart() {
        form.BtnStart.PerformClick();
        form.Button_Stop.PerformClick();
        Assert.False(form.Timer_AD.Enabled);
        Assert.False(form.Button_Stop.Enabled);
        Assert.True(form.BtnStart.Enabled);
    }

    [Fact]
    public void ClosingDuringAcquisitionReleasesCard() {
        form.BtnStart.PerformClick();
        // Closing while the timer runs must still leave the buttons as Stop would.
        form.Close();
        Assert.False(form.Button_Stop.Enabled);
        Assert.True(form.BtnStart.Enabled);
    }
}
