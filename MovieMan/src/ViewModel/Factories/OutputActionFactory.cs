/*
 * Picks the view model class that matches the runtime type of an output action model, so one
 * wrapper collection can hold mixed action kinds.
 */
namespace MovieMan.ViewModel.Factories
{
    using System;

    using FenraNix.Collections;

    using MovieMan.Model.Output;
    using MovieMan.ViewModel.Output;

    public class OutputActionFactory : IWrapperFactory<OutputActionBaseViewModel, OutputActionBase>
    {
        public OutputActionBaseViewModel WrapItem(OutputActionBase item)
        {
            // The checks run in this order and use is, so a subclass of one of these types gets
            // the first view model whose check it passes.
            if (item is FileTransferAction)
            {
                return new FileTransferActionViewModel(item as FileTransferAction);
            }
            else if (item is ArtworkTransferAction)
            {
                return new ArtworkTransferActionViewModel(item as ArtworkTransferAction);
            }
            else if (item is WriteToTextFileAction)
            {
                return new WriteToTextFileActionViewModel(item as WriteToTextFileAction);
            }
            else
            {
                // Any other type throws, and so does null, because null fails every is test.
                throw new ArgumentException("Item is no known model type.");
            }
        }
    }
}
