// Stand-in for Visio's Application object (Microsoft.Office.Interop.Visio): documents, windows, command
// bars, marker events. Like Visio, a single-threaded COM server, it raises every event on the thread that
// created it, even when another thread made the call.
using System;
using System.Reflection;
using System.Windows.Forms;

namespace Microsoft.Office.Interop.Visio
{
    public class Application
    {
        private readonly Control owner;
        private int markerSequence;

        public Application()
        {
            owner = new Control();
            IntPtr handle = owner.Handle;
            Documents = new Documents(this);
            Windows = new Windows(this, null);
            CommandBars = new Microsoft.Office.Core.CommandBars();
        }

        public event EApplication_DocumentCreatedEventHandler DocumentCreated;
        public event EApplication_DocumentOpenedEventHandler DocumentOpened;
        // Visio raises these around its own modal dialogs; the stand-in shows none.
#pragma warning disable 67
        public event EApplication_BeforeModalEventHandler BeforeModal;
        public event EApplication_AfterModalEventHandler AfterModal;
#pragma warning restore 67
        public event EApplication_NoEventsPendingEventHandler NoEventsPending;
        public event EApplication_MarkerEventEventHandler MarkerEvent;

        public Documents Documents { get; private set; }

        /// <summary>
        /// The drawing windows.
        /// </summary>
        public Windows Windows { get; private set; }

        public Microsoft.Office.Core.CommandBars CommandBars { get; private set; }

        public Window ActiveWindow { get; internal set; }

        public Document ActiveDocument
        {
            get { return ActiveWindow == null ? null : ActiveWindow.Document; }
        }

        public Page ActivePage
        {
            get { return ActiveWindow == null ? null : ActiveWindow.Page as Page; }
        }

        /// <summary>
        /// Raises MarkerEvent with the context string and returns its sequence number.
        /// </summary>
        public int QueueMarkerEvent(string ContextString)
        {
            int sequence = ++markerSequence;
            Raise(MarkerEvent, this, sequence, ContextString);
            return sequence;
        }

        internal void OnDocumentCreated(Document doc)
        {
            Raise(DocumentCreated, doc);
        }

        internal void OnDocumentOpened(Document doc)
        {
            Raise(DocumentOpened, doc);
        }

        internal void OnNoEventsPending()
        {
            Raise(NoEventsPending, this);
        }

        /// <summary>
        /// Runs an action on the thread that created the application.
        /// </summary>
        internal void OnOwner(Action action)
        {
            if (owner.InvokeRequired)
            {
                owner.Invoke(action);
            }
            else
            {
                action();
            }
        }

        /// <summary>
        /// Calls every handler on the owner thread; true when a Query* handler answered true (cancel).
        /// A failing handler is reported and skipped, as a COM event sink's failure is.
        /// </summary>
        internal bool Raise(Delegate handlers, params object[] args)
        {
            bool cancel = false;
            if (handlers == null)
            {
                return false;
            }
            OnOwner(delegate
            {
                foreach (Delegate handler in handlers.GetInvocationList())
                {
                    try
                    {
                        if (true.Equals(handler.DynamicInvoke(args)))
                        {
                            cancel = true;
                        }
                    }
                    catch (TargetInvocationException ex)
                    {
                        Console.Error.WriteLine("Visio event handler failed: " + ex.InnerException);
                    }
                }
            });
            return cancel;
        }
    }
}
