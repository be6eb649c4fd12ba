/*
 * Lets wrapper collections turn each OutputScript model into a new OutputScriptViewModel, one per
 * call.
 */
namespace MovieMan.ViewModel.Factories
{
    using FenraNix.Collections;

    using MovieMan.Model.Output;
    using MovieMan.ViewModel.Output;

    public class OutputScriptViewModelFactory : IWrapperFactory<OutputScriptViewModel, OutputScript>
    {
        public OutputScriptViewModel WrapItem(OutputScript item)
        {
            return new OutputScriptViewModel(item);
        }
    }
}
