/*
 * A view model with no state and no commands; its InitShell does nothing.
 */
namespace MovieMan.ViewModel
{
    public class DummyViewModel : ViewModelBase
    {
        public override void InitShell()
        {
        }
    }
}
