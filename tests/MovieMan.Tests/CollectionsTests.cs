/*
 * Tests the FenraNix.Collections observing, wrapper and parented collections with one Wrap type
 * that wraps a string, holds a parent and raises PropertyChanged on demand. Each test changes a
 * collection or its source, then checks the reported item changes, the wrapper order or the
 * parents.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using FenraNix.Collections;
using Xunit;

namespace MovieMan.Tests
{
    /// <summary>J52: observing, wrapper and parented collections.</summary>
    public class CollectionsTests
    {
        /// <summary>
        /// Touch fires an item change with any property name, so a test can trigger one at will.
        /// </summary>
        private class Wrap : IWrapper<string>, IParented<object>, INotifyPropertyChanged
        {
            public Wrap(string inner) { Inner = inner; }
            public string Inner { get; }
            public object Parent { get; set; }
            public event PropertyChangedEventHandler PropertyChanged;
            public void Touch(string name) { PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name)); }
            public bool IsWrapping(string item) { return item == Inner; }
        }

        private class Factory : IWrapperFactory<Wrap, string>
        {
            public Wrap WrapItem(string item) { return new Wrap(item); }
        }

        [Fact]
        public void ItemsObservingCollectionReportsChangesOfItemsItHolds()
        {
            var a = new Wrap("a");
            var b = new Wrap("b");
            var col = new ItemsObservingObservableCollection<Wrap> { a, b };
            var seen = new List<string>();
            // Each event is recorded as index plus property name, e.g. "1X".
            col.ItemChanged += (s, e) => seen.Add(e.Index + e.ChangedPropertyName);
            b.Touch("X");
            // Once b is removed, its "Y" must go unreported; once b replaces a at index 0, a's "Z"
            // is dropped and b's "W" comes as "0W".
            col.Remove(b);
            b.Touch("Y");
            col[0] = b;
            a.Touch("Z");
            b.Touch("W");
            Assert.Equal(new[] { "1X", "0W" }, seen);
        }

        [Fact]
        public void WrapperCollectionMirrorsTheWrappedCollection()
        {
            var inner = new ObservableCollection<string> { "a", "b" };
            var col = new ItemsObservingWrapperObservableCollection<Wrap, string>(inner, new Factory());
            var changed = new List<int>();
            col.ItemChanged += (s, e) => changed.Add(e.Index);
            col[1].Touch("P");
            inner.Add("c");
            // The source goes a,b → a,b,c → z,a,b,c → z,b,c → b,c,z → b,y,z, and the wrappers must
            // follow.
            inner.Insert(0, "z");
            inner.RemoveAt(1);
            inner.Move(0, 2);
            inner[1] = "y";
            Assert.Equal(inner, col.Select(w => w.Inner));
            // The new "y" wrapper reports index 1; the "b" wrapper, earlier at 1, now reports 0.
            col[1].Touch("P");
            col[0].Touch("P");
            Assert.Equal(new[] { 1, 1, 0 }, changed);
            inner.Clear();
            Assert.Empty(col);
        }

        [Fact]
        public void ParentedWrapperCollectionParentsEveryWrapper()
        {
            var inner = new ObservableCollection<string> { "a" };
            var col = new ParentedObservableWrapperCollection<Wrap, string, object>("p1", inner, new Factory());
            // The wrapper made later for "b" must also get "p1".
            inner.Add("b");
            Assert.All(col, w => Assert.Equal("p1", w.Parent));
            col.Parent = "p2";
            Assert.Equal("p2", col["b"].Parent);
            Assert.Equal("a", col["a"].Inner);
        }

        [Fact]
        public void ReplacedInItemsGetTheCollectionsParent()
        {
            var inner = new ObservableCollection<string> { "a" };
            var col = new ParentedObservableWrapperCollection<Wrap, string, object>("p", inner, new Factory());
            inner[0] = "b";
            Assert.Equal("p", col["b"].Parent);

            var items = new ParentedObservableCollection<Wrap, object>("q") { new Wrap("a") };
            items[0] = new Wrap("b");
            Assert.Equal("q", items[0].Parent);
        }
    }
}
