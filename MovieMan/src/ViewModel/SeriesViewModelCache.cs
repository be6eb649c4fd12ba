/*
 * Keeps one SeriesViewModel per series id in a dictionary, so that every caller asking for the
 * same id gets the same instance and sees the same edits. Clear empties the dictionary so that
 * later lookups build fresh view models; instances already handed out are not updated by this.
 */
using System.Collections.Generic;
using MovieMan.Model;

namespace MovieMan.ViewModel
{
    public class SeriesViewModelCache
    {
        private static SeriesViewModelCache instance;
        private readonly Dictionary<int, SeriesViewModel> cachedViewModels = new Dictionary<int, SeriesViewModel>();

        /// <summary>
        /// The constructor is public, so separate caches can exist alongside the shared Current
        /// instance.
        /// </summary>
        public SeriesViewModelCache() { }
        public static SeriesViewModelCache Current { get { return instance ?? (instance = new SeriesViewModelCache()); } }

        public SeriesViewModel this[int id]
        {
            get
            {
                if (!cachedViewModels.ContainsKey(id))
                {
                    // Built from SeriesHelper on the first request for an id and reused until the
                    // index is reloaded.
                    cachedViewModels.Add(id, new SeriesViewModel(SeriesHelper.Instance.GetSeries(id)));
                }
                return cachedViewModels[id];
            }
        }

        public void Clear()
        {
            cachedViewModels.Clear();
        }
    }
}
