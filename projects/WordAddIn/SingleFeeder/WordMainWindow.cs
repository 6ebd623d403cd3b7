/*
 * Runs one action at a time on the window's own thread. StartAction picks the WPF action and sets
 * the first step, RunWPFSteps performs consecutive WPF steps on a background worker, and StepsDone
 * either hands an add-in step to Word through the controller or ends the action. Word answers on
 * its own thread through ContinueAction, which moves back to the window's dispatcher and resumes
 * the loop. CurrentAction, wpfAction and handedStep are the state these methods share: StartAction
 * sets them and the others read them.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace SingleFeeder
{
    /// <summary>
    /// The add-in's window: it shows the control of an action (UCSelector) and runs the action's
    /// WPF steps (ActionSelector) in a background worker. At an add-in step the controller hands
    /// the action to Word, which hands it back through ContinueAction. A finished action with a
    /// next action closes the window, so that the add-in can start the next one.
    /// </summary>
    public class WordMainWindow : Window
    {
        #region Fields

        private readonly WPFWordController controller;
        private readonly ActionSelector actionSelector = new ActionSelector();
        private readonly IWordActionUC uc;
        private IWordWPFAction wpfAction;

        /// <summary>
        /// The add-in step last handed to Word; an action that Word leaves there is finished.
        /// </summary>
        private SFAddInStep handedStep;

        #endregion

        public WordMainWindow(WPFWordController controller, WordAction action, string windowTitle, WPFWordActionEventArgs nextAction)
        {
            this.controller = controller;
            // A null windowTitle falls back to the action's enum name.
            Title = windowTitle ?? action.ToString();
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            uc = new UCSelector(controller).GetUC(action, this, nextAction);
            // Without a control the window has no content and keeps WPF's default sizing.
            if (uc != null)
            {
                SizeToContent sizeToContent;
                ResizeMode resizeMode;
                double width, height;
                bool hide;
                uc.GetWindowSizing(out sizeToContent, out resizeMode, out width, out height, out hide);
                Content = uc;
                SizeToContent = sizeToContent;
                ResizeMode = resizeMode;
                // Width and height count only for manual sizing; otherwise the window sizes itself
                // to the control.
                if (sizeToContent == SizeToContent.Manual)
                {
                    Width = width;
                    Height = height;
                }
                ShowInTaskbar = !hide;
            }
            if (nextAction != null)
            {
                // The next action starts on Loaded, once ShowDialog has shown the window, so its
                // first step runs with the control in place.
                Loaded += (sender, e) => StartAction(nextAction);
            }
            Closing += WordMainWindow_Closing;
        }

        /// <summary>
        /// The action the window runs or ran last.
        /// </summary>
        public WPFWordActionEventArgs CurrentAction { get; private set; }

        public void StartAction(WPFWordActionEventArgs actionEventArgs)
        {
            CurrentAction = actionEventArgs;
            wpfAction = actionSelector.GetAction(actionEventArgs.Action);
            // Start also clears Paused, so the action begins unpaused at the first WPF step.
            actionEventArgs.Start();
            RunWPFSteps();
        }

        /// <summary>
        /// Word has performed its step (from Word's thread).
        /// </summary>
        public void ContinueAction(WPFWordActionEventArgs actionEventArgs)
        {
            // If Word moved the step on, more steps follow. If Word left it at the step it was
            // handed (handed step 2 and still at 2, for example), the action ends, unless Word
            // paused it.
            if (actionEventArgs.Step == handedStep && !actionEventArgs.Paused)
            {
                actionEventArgs.Finish();
            }
            // BeginInvoke returns at once, so Word's thread does not wait for the following WPF
            // steps.
            Dispatcher.BeginInvoke(new Action(RunWPFSteps));
        }

        private void RunWPFSteps()
        {
            WPFWordActionEventArgs actionEventArgs = CurrentAction;
            // An action with no WPF action is finished at once, so StepsDone only reports its
            // error or warning.
            if (wpfAction == null)
            {
                actionEventArgs.Finish();
            }
            // The action is not at a WPF step: it is due for Word, finished, or paused. No worker
            // is needed for any of these.
            if (!actionEventArgs.IsWPFStep || actionEventArgs.Paused)
            {
                StepsDone();
                return;
            }
            BackgroundWorker worker = new BackgroundWorker { WorkerReportsProgress = true };
            BackgroundWorkerWrapper bgwWrapper = new BackgroundWorkerWrapper { BackgroundWorker = worker, ParentDispatcher = Dispatcher };
            worker.DoWork += (sender, e) =>
            {
                // The loop ends only once PerformAction moves the step off a WPF step or pauses
                // the action; a PerformAction that leaves the step as it is runs that step again.
                while (actionEventArgs.IsWPFStep && !actionEventArgs.Paused)
                {
                    // Invoke blocks the worker until the control has shown the new step on the
                    // window's thread.
                    Dispatcher.Invoke(new Action(() => uc?.PerformingNewStep(actionEventArgs, wpfAction)));
                    wpfAction.PerformAction(actionEventArgs, controller, bgwWrapper);
                }
            };
            // Raised on the window's thread, since the worker was started there.
            worker.RunWorkerCompleted += (sender, e) =>
            {
                // An exception from any step ends the whole action with its message as the error,
                // so the remaining WPF and Word steps are skipped.
                if (e.Error != null)
                {
                    SimpleHelper.LogExceptionAndMethod(e.Error);
                    actionEventArgs.SetError(e.Error.Message);
                    actionEventArgs.Finish();
                }
                StepsDone();
            };
            worker.RunWorkerAsync();
        }

        private void StepsDone()
        {
            WPFWordActionEventArgs actionEventArgs = CurrentAction;
            // A paused action waits for Continue and a new RunWPFSteps. A stopped action belongs
            // to a closing window, so nothing goes to Word.
            if (actionEventArgs.Paused || actionEventArgs.IsStopped)
            {
                return;
            }
            if (!actionEventArgs.IsFinished)
            {
                // Stored before handing the action over, so that ContinueAction can tell whether
                // Word moved the step.
                handedStep = actionEventArgs.Step;
                controller.OnWPFActionPerformed(actionEventArgs);
                return;
            }
            if (!string.IsNullOrEmpty(actionEventArgs.Error) || !string.IsNullOrEmpty(actionEventArgs.Warning))
            {
                // Error wins over Warning, and the error icon appears only when Error is set.
                FGMessageBox.Show(actionEventArgs.Error ?? actionEventArgs.Warning, Title, MessageBoxButton.OK,
                    actionEventArgs.Error != null ? MessageBoxImage.Error : MessageBoxImage.Warning, MessageBoxResult.OK);
            }
            // Without a next action, the window stays open after a finished action.
            if (actionEventArgs.NextAction != null)
            {
                Close();
            }
        }

        private void WordMainWindow_Closing(object sender, CancelEventArgs e)
        {
            // Stopping makes StepsDone return without handing the action to Word or showing a
            // message.
            if (CurrentAction != null && !CurrentAction.IsFinished)
            {
                CurrentAction.Stop();
            }
            uc?.Close();
        }
    }
}
