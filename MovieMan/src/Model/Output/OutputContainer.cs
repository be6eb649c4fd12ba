#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using FenraNix;
using MovieMan.ViewModel;

#endregion

namespace MovieMan.Model.Output
{
    /// <summary>
    /// Composite output action that runs its child actions in order and gathers their errors into
    /// its own list; it has no per-file work of its own.
    /// </summary>
    public class OutputContainer : OutputActionBase
    {
        #region Constructor

        /// <summary>
        ///     Initializes a new instance of the <see cref="OutputContainer" /> class.
        /// </summary>
        public OutputContainer() 
        {
            // Starts with an empty collection so iteration never meets null; the setter can still
            // replace it, including with null.
            SingleOutputs = new ObservableCollection<OutputActionBase>();
        }

        #endregion

        #region Fields

        private ObservableCollection<OutputActionBase> singleOutputs;

        #endregion

        #region Properties

        /// <summary>
        ///     Gets the outputs this
        ///     <see
        ///         cref="OutputContainer" />
        ///     contains.
        /// </summary>
        /// <value>
        ///     The outputs.
        /// </value>
        public ObservableCollection<OutputActionBase> SingleOutputs
        {
            get { return singleOutputs; }
            set { singleOutputs = value; }
        }

        /// <summary>
        ///     Gets a value indicating the context this output can operate in.
        /// </summary>
        /// <value>
        ///     A value indicating the context this output can operate in.
        /// </value>
        public override OutputContext Context
        {
            // A container is not bound to one context; each child declares its own.
            get { return OutputContext.NoContext; }
        }

        #endregion

        #region Methods

        /// <summary>
        ///     Gets or sets the additional variables available for a single input.
        /// </summary>
        protected override Dictionary<string, Func<dynamic, string>> AdditionalSingleInputVariableDictionary { get; set; }


        /// <summary>
        ///     Gets or sets the additional variables available for multiple inputs.
        /// </summary>
        protected override Dictionary<string, Func<IEnumerable<dynamic>, string>> AdditionalMulitInputVariableDictionary { get; set; }

        /// <summary>
        ///     Listens the request movie file adjustment.
        /// </summary>
        /// <param name="listener">
        ///     The listener.
        /// </param>
        public void ListenOnRequestAdjustments(EventHandler<AdjustmentEventArgs> listener)
        {
            // Recurses through nested containers so the listener reaches every leaf action at any
            // depth; containers themselves are never subscribed.
            foreach (var singleOutput in SingleOutputs)
            {
                if (singleOutput is OutputContainer)
                {
                    ((OutputContainer) singleOutput).ListenOnRequestAdjustments(listener);
                }
                else
                {
                    // Subscribing the same listener twice makes it fire twice, so calls should be
                    // paired with UnListenOnRequestAdjustments.
                    singleOutput.RequestAdjustment += listener;
                }
            }
        }

        /// <summary>
        ///     Unlisten the request for movie file adjustments.
        /// </summary>
        /// <param name="listener">The listener.</param>
        public void UnListenOnRequestAdjustments(EventHandler<AdjustmentEventArgs> listener)
        {
            // Must walk the same tree as ListenOnRequestAdjustments; children added or removed in
            // between will not be unsubscribed.
            foreach (var singleOutput in SingleOutputs)
            {
                if (singleOutput is OutputContainer)
                {
                    ((OutputContainer) singleOutput).UnListenOnRequestAdjustments(listener);
                }
                else
                {
                    singleOutput.RequestAdjustment -= listener;
                }
            }
        }

        /// <summary>
        ///     Ensures the context specific dictionaries are initialized.
        /// </summary>
        protected override void EnsureDictionariesInitialized()
        {
            // Both dictionaries are replaced with empty ones on every call, so a container adds no
            // pattern variables of its own.
            AdditionalMulitInputVariableDictionary = new Dictionary<string, Func<IEnumerable<dynamic>, string>>();
            AdditionalSingleInputVariableDictionary = new Dictionary<string, Func<dynamic, string>>();
        }

        /// <summary>
        ///     Processes the specified general input.
        /// </summary>
        /// <param name="generalInput">
        ///     The general input.
        /// </param>
        /// <param name="configuration">The configuration.</param>
        protected override bool ProcessGeneralOverride(IEnumerable<dynamic> generalInput, string configuration)
        {
            // Success is ANDed across children: one false makes the result false, but the
            // remaining children still run. With no children the result is true.
            var success = true;
            foreach (var singleOutput in SingleOutputs)
            {
                try
                {
                    // An exception from a child is rethrown after the debug line, so later
                    // children are skipped and errors from this child are not copied.
                    success &= singleOutput.Execute(generalInput, configuration);
                }
                catch (Exception)
                {
                    Debug.WriteLine("Exception in output system.");
                    throw;
                }


                // Each child starts a run with an empty list, so only this run's errors are copied.
                if (singleOutput.Errors.Count > 0)
                    foreach (var error in singleOutput.Errors)
                        Errors.Add(error);
            }
            return success;
        }

        /// <summary>
        ///     Processes the output for a single movie file.
        /// </summary>
        /// <param name="singleInput">
        ///     The single input.
        /// </param>
        /// <param name="configuration">The configuration.</param>
        protected override bool ProcessSingleOverride(dynamic singleInput, string configuration)
        {
            // The container has nothing to do per file; children handle single input through
            // Execute.
            return true;
        }

        #endregion
    }
}
