/*
 * Tests the fluent data binding that ties a model's properties and actions to WinForms controls,
 * and the CommandExecutor that runs work off the calling thread. Model raises both PropertyChanged
 * and per-property NameChanged and FlagChanged events, so both kinds of binding can follow it.
 * WithForm builds a shown form with a text box, check box, combo box and button and hands them to
 * the test. BindAll wires all of them in one chain, and the tests check both directions, disposal,
 * list items and the executor's threading and error path.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DaltaFen.Foundation.Presentation.WinForms;
using DaltaFen.Foundation.Presentation.WinForms.DataBinding;
using Xunit;

namespace DaltaFen.Tests.WinForms
{
    public class BindingTests
    {
        // Mono's Binding follows NameChanged-style events only, not INotifyPropertyChanged (which ComboBoxBinding uses).
        public class Model : INotifyPropertyChanged
        {
            private string name;
            private bool flag;
            private string choice;

            /// <summary>
            /// Each setter raises its events even when the value does not change.
            /// </summary>
            public string Name { get { return name; } set { name = value; Changed("Name"); } }
            public bool Flag { get { return flag; } set { flag = value; Changed("Flag"); } }
            public string Choice { get { return choice; } set { choice = value; Changed("Choice"); } }
            public BindingList<string> Choices { get; set; } = new BindingList<string> { "a", "b" };
            /// <summary>
            /// Counts calls to Run, so a test can tell whether a click reached the action.
            /// </summary>
            public int Runs;

            public void Run()
            {
                Runs++;
            }

            public event PropertyChangedEventHandler PropertyChanged;
            public event EventHandler NameChanged;
            public event EventHandler FlagChanged;

            private void Changed(string property)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
                (property == "Name" ? NameChanged : property == "Flag" ? FlagChanged : null)?.Invoke(this, EventArgs.Empty);
            }
        }

        private static void WithForm(Action<TextBox, CheckBox, ComboBox, Button> test)
        {
            using (var form = new Form())
            {
                var text = new TextBox();
                var check = new CheckBox();
                var combo = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
                var button = new Button();
                form.Controls.AddRange(new Control[] { text, check, combo, button });
                form.Show();
                // The form and its controls are disposed when the test delegate returns.
                test(text, check, combo, button);
            }
        }

        private static DataBindings BindAll(Model m, TextBox text, CheckBox check, ComboBox combo, Button button)
        {
            return m.Bind()
                .Property(x => x.Name).To(text)
                .Property(x => x.Flag).To(check)
                .Property(x => x.Choices).ToItemsOf(combo)
                .Property(x => x.Choice).To(combo)
                .Action(x => x.Run).ToClickOf(button)
                .Bindings;
        }

        // L14: model values reach the controls, control edits reach the model, a click runs the action.
        [Fact]
        public void BindsBothWaysAndRunsAction()
        {
            WithForm((text, check, combo, button) =>
            {
                var m = new Model { Name = "x", Choice = "b" };
                BindAll(m, text, check, combo, button);
                Assert.Equal("x", text.Text);
                Assert.Equal("b", combo.SelectedItem);

                m.Name = "y";
                m.Flag = true;
                m.Choice = "a";
                Assert.Equal("y", text.Text);
                Assert.True(check.Checked);
                Assert.Equal("a", combo.SelectedItem);

                text.Text = "z";
                check.Checked = false;
                // Index 1 is "b" in the bound list.
                combo.SelectedIndex = 1;
                button.PerformClick();
                Assert.Equal("z", m.Name);
                Assert.False(m.Flag);
                Assert.Equal("b", m.Choice);
                Assert.Equal(1, m.Runs);
            });
        }

        // Only the bindings 012 wires itself: Mono keeps a removed Binding's control-side handlers.
        [Fact]
        public void DisposedBindingsStopComboAndTheAction()
        {
            WithForm((text, check, combo, button) =>
            {
                var m = new Model { Choice = "a" };
                // The bindings are disposed straight away, so no later change should travel in
                // either direction.
                BindAll(m, text, check, combo, button).Dispose();
                m.Choice = null;
                Assert.Equal("a", combo.SelectedItem);
                // Neither the new selection nor the click may reach the model after disposal.
                combo.SelectedIndex = 1;
                button.PerformClick();
                Assert.Null(m.Choice);
                Assert.Equal(0, m.Runs);
            });
        }

        [Fact]
        public void ComboItemsFollowTheListAndANullListLeavesNone()
        {
            WithForm((text, check, combo, button) =>
            {
                var m = new Model();
                m.Bind().Property(x => x.Choices).ToItemsOf(combo);
                // Adding to the BindingList adds the item to the combo.
                m.Choices.Add("c");
                Assert.Equal(new object[] { "a", "b", "c" }, combo.Items.Cast<object>());

                // Binding a null list to the same combo clears the items left there by the first
                // binding.
                new Model { Choices = null }.Bind().Property(x => x.Choices).ToItemsOf(combo);
                Assert.Empty(combo.Items);
            });
        }

        [Fact]
        public void CommandExecutorRunsOffThreadThenReportsResultOrError()
        {
            var executor = new CommandExecutor();
            var gate = new ManualResetEvent(false);
            var done = new ManualResetEvent(false);
            int worker = 0;
            Exception error = null;

            // The work blocks on gate, records its thread, and returns an action that sets done,
            // so done shows that the returned action ran.
            executor.Execute(() => { gate.WaitOne(); worker = Thread.CurrentThread.ManagedThreadId; return () => done.Set(); }, e => error = e);
            Assert.True(executor.IsInProgress);
            // A second Execute while one is still running throws.
            Assert.Throws<InvalidOperationException>(() => executor.Execute(() => null, e => { }));
            gate.Set();
            Assert.True(done.WaitOne(5000));
            // The work ran on a thread other than the test's thread.
            Assert.NotEqual(Thread.CurrentThread.ManagedThreadId, worker);

            done.Reset();
            // Waits until the first command has finished, because a new Execute would otherwise
            // throw.
            while (executor.IsInProgress)
            {
                Thread.Sleep(10);
            }
            // An exception thrown by the work goes to the error callback instead of to the caller.
            executor.Execute(() => { throw new TimeoutException(); }, e => { error = e; done.Set(); });
            Assert.True(done.WaitOne(5000));
            Assert.IsType<TimeoutException>(error);
        }
    }
}
