/*
 * Keeps a queue of notices with one current notice, which the view can cycle through, follow or
 * dismiss. AddMessage appends a notice and makes it current. It can also start a one-shot timer
 * that later removes the notice, and it briefly raises NotificationPending. RemoveByGuid, the
 * auto-delete timers and the commands remove notices while keeping MessageIndex on the same notice
 * or the following one. CurrentMessage and HasMessages derive from MessageIndex, whose setter
 * raises their change events. InitShell builds the commands, and their can-execute checks call
 * CheckLateCommandListeningInit before any command is used.
 */
using FenraNix.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Timers;
using System.Windows.Threading;
using log4net;

namespace MovieMan.ViewModel
{
    public class MessageQueueViewModel : ViewModelBase
    {
        #region Fields and Properties

        private ObservableCollection<Message> messages;
        public ObservableCollection<Message> Messages
        {
            get
            {
                return messages;
            }
            private set
            {
                messages = value;
            }
        }

        private readonly Timer notificationTimer;
        private bool notificationPending;
        /// <summary>
        /// Position of the current notice in Messages. It becomes -1 once the queue empties, which
        /// CurrentMessage tolerates because it checks Count first.
        /// </summary>
        private int messageIndex;
        private Dispatcher uiDispatcher;

        public Message CurrentMessage
        {
            get 
            {
                return Messages.Count == 0 ? null : Messages[MessageIndex]; 
            }
        }

        public bool HasMessages
        {
            get
            {
                return CurrentMessage == null ? false : true;
            }
        }

        public bool NotificationPending
        {
            get
            {
                return notificationPending;
            }
            set
            {
                notificationPending = value;
                OnPropertyChanged("NotificationPending");
            }
        }

        public InjectionCommand RemoveMessageCommand { get; private set; }
        public InjectionCommand NextMessageCommand { get; private set; }
        public InjectionCommand FollowMessageCommand { get; private set; }

        /// <summary>
        /// Every index change goes through here so that bindings on CurrentMessage and HasMessages
        /// refresh, even when the new value equals the old one.
        /// </summary>
        private int MessageIndex
        {
            get 
            { 
                return messageIndex; 
            }
            set
            {
                messageIndex = value;
                OnPropertyChanged("CurrentMessage");
                OnPropertyChanged("HasMessages");
            }
        }

        #endregion

        #region Constructors and Methods

        public MessageQueueViewModel()
        {
            Messages = new ObservableCollection<Message>();

            // One-shot, one-second timer that clears NotificationPending. Its Elapsed handler runs
            // on a thread-pool thread, since no SynchronizingObject is set.
            notificationTimer = new Timer(1000) { AutoReset = false };
            notificationTimer.Elapsed += (s, a) => NotificationPending = false;
        }

        public override void InitShell()
        {
            RemoveMessageCommand = new InjectionCommand(
                x =>
                {
                    // Enabled only while notices exist. With three notices at index 2, the index
                    // drops to 1. With a single notice, it becomes -1 and CurrentMessage turns
                    // null.
                    Messages.RemoveAt(MessageIndex);

                    // Move back one index if we removed the last message in the current queue; set
                    // either way, so the following notice is raised as the current one.
                    MessageIndex = Messages.Count == MessageIndex ? MessageIndex - 1 : MessageIndex;
                },
                x =>
                {
                    CheckLateCommandListeningInit();
                    return Messages.Count > 0;
                });

            NextMessageCommand = new InjectionCommand(
                x =>
                {
                    // Wraps around, so with three notices index 2 goes back to 0. The command is
                    // enabled only with more than one notice, because cycling a single notice does
                    // nothing.
                    MessageIndex = MessageIndex == Messages.Count - 1 ? 0 : MessageIndex + 1;
                },
                x =>
                {
                    CheckLateCommandListeningInit();
                    return Messages.Count > 1;
                });

            FollowMessageCommand = new InjectionCommand(
                x =>
                {
                    // The notice runs before removal because RemoveMessageCommand removes whatever
                    // is current at that moment.
                    CurrentMessage.Execute();
                    RemoveMessageCommand.Execute(null);
                },
                x =>
                {
                    CheckLateCommandListeningInit();
                    // A null current notice, meaning an empty queue, disables following.
                    return CurrentMessage == null ? false : CurrentMessage.CanExecute;
                });
        }

        public void AddMessage(Message message, bool doNotNotify = false)
        {
            Messages.Add(message);
            // The newest notice always becomes current, so it is shown at once. From an empty
            // queue the index goes from -1 to 0.
            MessageIndex = Messages.Count - 1;

            // A zero or missing AutoDeleteTime means the notice stays until removed by the user or by id.
            if (message.AutoDeleteTime.GetValueOrDefault() != TimeSpan.Zero)
            {
                var timer = new Timer
                {
                    AutoReset = false,
                    Interval = message.AutoDeleteTime.Value.TotalMilliseconds
                };
                // Each notice gets its own one-shot timer, which disposes itself after firing. The
                // removal runs on the UI thread once the commands have taken its dispatcher.
                timer.Elapsed += (s, a) =>
                    {
                        if (uiDispatcher == null)
                        {
                            RemoveMessage(message);
                        }
                        else
                        {
                            InjectionCommand.RunInDispatcher(uiDispatcher, () => RemoveMessage(message));
                        }
                        ((Timer)s).Dispose();
                    };
                timer.Start();
            }

            if (!doNotNotify)
            {
                Notify();
            }
        }

        public void RemoveByGuid(Guid guid)
        {
            // Snapshotted with ToList so that removing from Messages does not disturb the query
            // being enumerated.
            var messagesToRemove = Messages.Where(x => x.Id == guid).ToList();
            // Those before the current notice move the index back with it.
            var removedBefore = Messages.Take(MessageIndex).Count(x => x.Id == guid);
            for (var i = 0; i < messagesToRemove.Count(); i++)
            {
                Messages.Remove(messagesToRemove.ElementAt(i));
            }

            // Example: with ids [A,B,A,C] at index 3 (C), two A's lie before it. After removing
            // them the list is [B,C] and the index is min(1,1)=1, still C. If the current notice
            // had been the A at index 2, one A lies before it, and the index becomes 1, the
            // following notice C.
            MessageIndex = Math.Min(MessageIndex - removedBefore, Messages.Count - 1);
        }

        /// <summary>
        /// Captures the UI dispatcher for the auto-delete timers. It then registers each command
        /// with ListenOn on the value its can-execute check reads: the count for remove and next,
        /// and CurrentMessage for follow.
        /// </summary>
        protected override void DoLateCommandListeningInit()
        {
            uiDispatcher = Controller.Current.UiDispatcher;
            RemoveMessageCommand.ListenOn(
                Messages,
                x => x.Count,
                Controller.Current.UiDispatcher);

            NextMessageCommand.ListenOn(
                Messages,
                x => x.Count,
                Controller.Current.UiDispatcher);

            FollowMessageCommand.ListenOn(
                this,
                x => x.CurrentMessage,
                Controller.Current.UiDispatcher);

            base.DoLateCommandListeningInit();
        }

        private void RemoveMessage(Message msg)
        {
            // As in RemoveByGuid: a notice before the current one moves the index back with it;
            // when the current one goes, the following one (or the last) becomes current.
            var removedBefore = Messages.Take(MessageIndex).Contains(msg) ? 1 : 0;
            Messages.Remove(msg);
            // Example: in [X,Y,Z] at index 2, removing X gives [Y,Z] and index 1, still Z.
            // Removing Z instead gives [X,Y] and index min(2,1)=1, i.e. Y. A notice that is
            // already gone leaves the list as it was and the index unchanged.
            MessageIndex = Math.Min(MessageIndex - removedBefore, Messages.Count - 1);
        }

        /// <summary>
        /// Keeps NotificationPending true until about one second after the latest call. Calls
        /// within that second extend the period rather than stacking.
        /// </summary>
        private void Notify()
        {
            NotificationPending = true;
            // Start alone does not restart a running timer.
            notificationTimer.Stop();
            notificationTimer.Start();
        }

        #endregion
    }
}
