/*
 * Shows the progress of a cache reload as a live list of EventItem rows, one per event id, each
 * with a status mark and success, failure and finish flags. RunCommand only empties the list. Rows
 * are added and updated by Log, which takes LoadingEvent notifications: a Start event appends a
 * new row on the UI dispatcher, and later Success, Failed or Finish events with the same id update
 * that row. CloseCommand closes the window passed as its parameter.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using System.Collections.ObjectModel;
using System.Windows;
using WELRINO.Base.Data;

namespace WELRINO.Base.ViewModels
{
    public class ReloadCacheViewModel : NotificationObject
    {
        public DelegateCommand RunCommand { get; private set; }
        public DelegateCommand<Window> CloseCommand { get; private set; }


        #region EventItem Class
        /// <summary>
        /// One row per loading step; the nullable flags stay null until the matching event arrives,
        /// so the view can tell "not yet known" apart from false.
        /// </summary>
        public class EventItem : NotificationObject
        {
            private string _id;

            public string Id
            {
                get => _id;
                set
                {
                    _id = value;
                    RaisePropertyChanged(nameof(Id));
                }
            }
            private string _status;

            public string Status
            {
                get => _status;
                set
                {
                    _status = value;
                    RaisePropertyChanged(nameof(Status));
                }
            }
            private bool? _isSuccess;

            /// <summary>
            /// Set to true by a Success event; nothing in this class sets it back to false.
            /// </summary>
            public bool? IsSeccess
            {
                get => _isSuccess;
                set
                {
                    _isSuccess = value;
                    RaisePropertyChanged(nameof(IsSeccess));
                }
            }
            private bool? _isFailed;

            public bool? IsFailed
            {
                get => _isFailed;
                set
                {
                    _isFailed = value;
                    RaisePropertyChanged(nameof(IsFailed));
                }
            }
            private bool? _isFinish;

            public bool? IsFinish
            {
                get => _isFinish;
                set
                {
                    _isFinish = value;
                    RaisePropertyChanged(nameof(IsFinish));
                }
            }
            /// <summary>
            /// Filled only by a Failed event, with that event's message text.
            /// </summary>
            private string _message;

            public string Message
            {
                get => _message;
                set
                {
                    _message = value;
                    RaisePropertyChanged(nameof(Message));
                }
            }
        }
        #endregion EventItem Class

        /// <summary>
        /// Starts as an empty collection, so Data is never null unless a caller assigns null.
        /// </summary>
        private ObservableCollection<EventItem> _data = new ObservableCollection<EventItem>();


        public ReloadCacheViewModel()
        {
            RunCommand = new DelegateCommand(Load);
            CloseCommand = new DelegateCommand<Window>(Close);
        }

        public ObservableCollection<EventItem> Data
        {
            get => _data;
            set
            {
                _data = value;
                RaisePropertyChanged(nameof(Data));
            }
        }

        /// <summary>
        /// Clearing the collection already raises its own change notification; the extra property
        /// notification makes bindings on Data re-read the property as well.
        /// </summary>
        public void Load()
        {
            Data.Clear();
            RaisePropertyChanged(nameof(Data));
        }

        public void Close(Window win)
        {
            // win must not be null; unlike other dialogs here, there is no null check and no
            // dialog result is set.
            win.Close();
        }

        /// <summary>
        /// Maps each loading event onto the rows of Data; events other than Start find their row by
        /// Id, so a Start for that id must arrive first or the event is ignored.
        /// </summary>
        private void Log(LoadingEvent e)
        {
            if (e.Type == LoadingEvent.LoadingEventType.Start)
            {
                // Adding to the ObservableCollection is marshalled to the UI thread with a
                // blocking Invoke, so the new row exists before Log returns.
                Application.Current.Dispatcher.Invoke(
                        new System.Action(() =>
                        {
                            Data.Add(new EventItem()
                            {
                                Id = e.Id,
                                Status = ">>"
                            });
                        })
                    );
            }
            else
            {
                // Only the first row with a matching Id is updated, because of the break below;
                // later duplicate ids are never reached.
                foreach (EventItem i in Data)
                {
                    if(i.Id == e.Id)
                    {
                        if(e.Type == LoadingEvent.LoadingEventType.Success)
                        {
                            i.IsSeccess = true;
                            i.Status = "✔";
                        }
                        else if(e.Type == LoadingEvent.LoadingEventType.Failed)
                        {
                            i.IsFailed = true;
                            i.Status = "✘";
                            i.Message = e.Message;
                        }
                        else if(e.Type == LoadingEvent.LoadingEventType.Finish)
                        {
                            // Finish sets only the flag and leaves Status as set by an earlier
                            // Success or Failed event, or ">>" if neither came.
                            i.IsFinish = true;
                        }
                        break;
                    }
                }
            }
        }
    }
}
