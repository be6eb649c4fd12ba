/*
 * Tests ViewModelBase change notification and InjectionCommand, whose CanExecute is requeried when
 * a property named through ListenOn changes.
 */
using System.Collections.Generic;
using FenraNix.Mvvm;
using Xunit;

namespace MovieMan.Tests
{
    /// <summary>J50, J51: FenraNix view-model change notification and InjectionCommand.</summary>
    public class MvvmTests
    {
        private class Vm : ViewModelBase
        {
            private string name;
            public string Name { get { return name; } set { name = value; OnPropertyChanged("Name"); } }
            /// <summary>
            /// A setter-only property that raises a different name, used to show the command
            /// ignores properties it does not listen on.
            /// </summary>
            public int Other { set { OnPropertyChanged("Other"); } }
            public override void InitShell() { }
        }

        [Fact]
        public void ViewModelBaseRaisesPropertyChanged()
        {
            var vm = new Vm();
            var names = new List<string>();
            vm.PropertyChanged += (s, e) => names.Add(e.PropertyName);
            vm.Name = "x";
            Assert.Equal(new[] { "Name" }, names);
        }

        [Fact]
        public void InjectionCommandExecutesChecksAndRequeriesOnListenedProperty()
        {
            var vm = new Vm();
            object ran = null;
            // ListenOn ties the command to Name, so CanExecuteChanged fires on Name changes and
            // not on Other.
            var cmd = new InjectionCommand(p => ran = p, p => vm.Name != null).ListenOn(vm, x => x.Name, null);
            int raised = 0;
            cmd.CanExecuteChanged += (s, e) => raised++;
            Assert.False(cmd.CanExecute(null));
            vm.Other = 1;
            Assert.Equal(0, raised);
            vm.Name = "x";
            Assert.Equal(1, raised);
            Assert.True(cmd.CanExecute(null));
            cmd.Execute(5);
            Assert.Equal(5, ran);
        }
    }
}
