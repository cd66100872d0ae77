using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.ExceptionServices;

namespace MELSAREL.AvgMaker.DataStructure
{
    /// <summary>
    /// Runs a list of work steps one after the other on a background thread. Before each step it calls the progress
    /// callback on the thread that called BeginWork, with CurrentTextMessage the step's text and CurrentValue the
    /// step's share of 100. An error in a step ends the work and is thrown again on that thread.
    /// </summary>
    public class AsyncProgressWorker
    {
        private readonly List<Action> actions;
        private readonly List<string> messages;

        public AsyncProgressWorker(List<Action> actions, List<string> messages)
        {
            this.actions = actions;
            this.messages = messages;
        }

        public double CurrentValue { get; private set; }

        public string CurrentTextMessage { get; private set; }

        public void BeginWork(Action progress)
        {
            BackgroundWorker worker = new BackgroundWorker();
            worker.WorkerReportsProgress = true;
            worker.DoWork += (sender, e) =>
            {
                for (int i = 0; i < actions.Count; i++)
                {
                    worker.ReportProgress(0, i);
                    actions[i]();
                }
            };
            worker.ProgressChanged += (sender, e) =>
            {
                int index = (int)e.UserState;
                CurrentValue = 100.0 / actions.Count;
                CurrentTextMessage = index < messages.Count ? messages[index] : "";
                progress();
            };
            worker.RunWorkerCompleted += (sender, e) =>
            {
                if (e.Error != null)
                {
                    ExceptionDispatchInfo.Capture(e.Error).Throw();
                }
            };
            worker.RunWorkerAsync();
        }
    }
}
