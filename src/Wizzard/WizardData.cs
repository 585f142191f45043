/*
 * Holds an ordered, editable list of wizard steps and walks through it one page at a time. AddStep
 * links each step's page back to the sequence, the step and the master, and pages may add or
 * remove steps while the wizard runs. Next starts at the first step when Current is null.
 * Otherwise it asks the current page's OnNext, and only when that task yields true does it exit
 * that page, then init and enter the following one. Back exits the current page and re-enters the
 * previous one without calling Init again.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Collections.ObjectModel;

namespace melleVan.Wizzard
{
    public class WizardStep
    {
        public enum StepType
        {
            Simple = 0,
            ConfigSubmit,
        }

        public enum NextStepAction
        {
            Step = 0,
            Branch,
        }

        public WizardStep()
        {
        }

        public WizardStep(StepType type)
        {
        }

        public string Label { get; set; }
        public WizardPageBase Page { get; set; }
    }

    public class WizardSequence
    {
        public string Name { get; set; }
        public WizardStep Current { get; private set; }
        public WizardMaster Master { get; private set; }
        public WizardSequence Parent { get; private set; }
        public SortedList<string, WizardSequence> Wizards { get; set; }

        public ObservableCollection<WizardStep> Steps { get; set; }
        public Control Image { get; set; }

        public WizardSequence(WizardMaster master)
        {
            Master = master;
            Steps = new ObservableCollection<WizardStep>();
            Wizards = new SortedList<string, WizardSequence>();
        }

        #region Events
        public void AddStep(WizardStep step)
        {
            AddStep(step, null);
        }

        /// <summary>
        /// Inserts step directly after `after`. When after is null or not in Steps, IndexOf gives
        /// -1 and the step is appended. Both Page and Label must already be set, since both are
        /// dereferenced.
        /// </summary>
        public void AddStep(WizardStep step, WizardStep after)
        {
            step.Page.WizardParent = this;
            step.Page.WizardStep = step;
            step.Page.TheWizard = Master;

            // replace blank spaces with new line expression
            step.Label =  step.Label.Replace(" ", "\n");

            int ix = -1;
            ix = Steps.IndexOf(after);

            if (ix == -1)
                Steps.Add(step);
            else
                Steps.Insert(ix+1, step);

            Master.NotifyUpdateWizardWindow();
        }

        public void RemoveStep(WizardStep step)
        {
            Steps.Remove(step);
            Master.NotifyUpdateWizardWindow();
        }

        /// <summary>
        /// Selects the first step without calling its page's Init or Enter. An empty list leaves
        /// Current as it was.
        /// </summary>
        public virtual void Init()
        {
            if (Steps.Count == 0)
                return;

            Current = Steps[0];
        }

        /// <summary>
        /// Applies the same space-to-newline rewrite as AddStep, so a name passed as written
        /// matches: "Basic Settings" finds the label "Basic\nSettings". Returns the first match or
        /// null.
        /// </summary>
        public WizardStep FindStep(string name)
        {
            string label = name.Replace(" ", "\n");

            foreach (WizardStep step in Steps)
                if (step.Label == label)
                    return step;

            return null;
        }
        #endregion //Events

        #region Control

        /// <summary>
        /// These compare Current by reference against positions in Steps. An empty list makes the
        /// indexers throw, and Is2ndLast needs at least two steps.
        /// </summary>
        public bool IsFirst()
        {
            return Current == Steps[0];
        }

        public bool Is2ndLast()
        {
            return Current == Steps[Steps.Count-2];
        }

        public bool IsLast()
        {
            return Current == Steps[Steps.Count-1];
        }

        public int GetStepSize()
        {
            return 100/Steps.Count;
        }

        // get current step progress percentage
        public int GetProgress()
        {
            // Example: 4 steps give a size of 25, so Current at index 1 reports (1+1)*25 = 50.
            // Integer division means 3 steps give 33, and the last of them reports 99. A Current
            // that is null or not in Steps reports 0.
            int steps = Steps.IndexOf(Current);
            int stepsize = 100 / Steps.Count;

            if (steps == -1)
                return 0;

            return (steps + 1) * stepsize;
        }

        // proceed to next step 
        public System.Threading.Tasks.Task<bool> Next()
        {
            // With Current null, IndexOf gives -1, so the increment below lands on index 0; an
            // empty Steps then throws.
            int cur= Steps.IndexOf(Current);

            if (Current == null)
            {
                // we are initializing the control
                cur++;
                Current = Steps[cur];
                Current.Page.Init();

                Current.Page.Enter();

                // return completed task
                return Task.Factory.StartNew<bool>(() => 
                {
                    return true;
                });
            }

            // On the last step no page callback runs and Current stays put; the caller just gets
            // true.
            if (IsLast())
            {
                // sequence completed
                return Task.Factory.StartNew<bool>(() =>
                {
                    return true;
                });
            }

            // The continuation runs on the synchronization context of the calling thread, so Next
            // must be called from a thread that has one, such as the UI thread. cur was fixed
            // before OnNext ran, so steps inserted or removed during OnNext change which step
            // index cur+1 picks.
            Task<bool> t = Current.Page.OnNext();
            // followup task is required for those that return false
            return t.ContinueWith<bool>((task) => 
            {
                // result is return to caller of next
                if(task.Result)
                {
                    Current.Page.Exit();

                    // switch to next step
                    cur++;
                    Current = Steps[cur];
                    Current.Page.Init();
                    Current.Page.Enter();
                }
                // A false result leaves Current unchanged, so the same page stays shown.
                return task.Result;
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        // go back to previous step
        public void Back()
        {
            int cur = Steps.IndexOf(Current);

            if(cur > 0)
            {
                cur--;

                Current.Page.Exit();
                Current = Steps[cur];

                Current.Page.Enter();
            }
            else
            {
                // At the first step with a Parent, Current is cleared so a later Next on this
                // sequence restarts at its first step.
                if(Parent != null)
                {
                    Current = null;
                    Master.SetWizardSequence(Parent);
                }
            }
        }
        #endregion
    }
}
