namespace Branelor.Hdf5.FileIO {

using System;
using System.Collections.Generic;
using System.Linq;

    /// <summary>
    /// Branelor.Hdf5.FileIO.FilterPipelineFactory class.
    /// </summary>
    [System.Serializable()]
    public class FilterPipelineFactory {

        private Dictionary<Filter.TypeId, Filter> availableFilters;

        private Dictionary<Filter.TypeId, bool> filterEnabled;

        /// <summary>
        /// Initializes a new instance of the <see cref="FilterPipelineFactory"/> class.
        /// </summary>
        /// <param name="h5DataFilters">The collection of all know filters.</param>
        /// <param name="enabled">Currently supported filters.</param>
        public FilterPipelineFactory(IEnumerable<Filter> h5DataFilters, Dictionary<Filter.TypeId, bool> enabled) {

            this.availableFilters = new Dictionary<Filter.TypeId, Filter>();
            this.filterEnabled = new Dictionary<Filter.TypeId, bool>();

            foreach (Filter f in h5DataFilters) {
                availableFilters[f.Type] = f;
                filterEnabled[f.Type] = enabled[f.Type];
            } // foreach
        }

        /// <summary>
        /// Returns the filter with the specified type identifier, or null if it is not known.
        /// </summary>
        /// <param name="typeId">The type identifier.</param>
        public Filter GetH5Filter(Filter.TypeId typeId) {

            if (availableFilters.ContainsKey(typeId)) {
                return availableFilters[typeId];
            }
            else {
                return null;
            }
        }

        /// <summary>
        /// Returns the subset of filters which are currently enabled.
        /// </summary>
        public Dictionary<Filter.TypeId, Filter> GetConfiguredH5FilterPipeline() {

            var currentFilters = new Dictionary<Filter.TypeId, Filter>();

            foreach (var kvp in this.availableFilters) {

                if (filterEnabled[kvp.Key] == true) {

                    var copy = ObjectCloner.Clone<Filter>(kvp.Value);

                    // since the hash tables do not store references but the values themselves,
                    // we need to return a deep copy of the element in the list to not modify
                    // the original list.
                    currentFilters[kvp.Key] = copy;
                }
            }

            return currentFilters;
        }

        /// <summary>
        /// Determines whether [is filter enabled] [the specified type identifier].
        /// </summary>
        /// <param name="typeId">The type identifier.</param>
        public bool IsFilterEnabled(Filter.TypeId typeId) {
            return this.filterEnabled.ContainsKey(typeId) && this.filterEnabled[typeId];
        }

        /// <summary>
        /// Determines whether this instance [can enable filter] the specified type identifier.
        /// </summary>
        /// <param name="typeId">The type identifier.</param>
        public bool CanEnableFilter(Filter.TypeId typeId) {

            switch (typeId) {
                case Filter.TypeId.SHUFFLING:
                return this.checkShufflingEnablePrecondition();
                case Filter.TypeId.GZIP:
                return this.checkGzipEnablePrecondition();
                default:
                return true;
            };
        }

        /// <summary>
        /// Enables the filter.
        /// </summary>
        /// <param name="typeId">The type identifier.</param>
        public bool EnableFilter(Filter.TypeId typeId) {

            if (this.filterEnabled.ContainsKey(typeId) && this.CanEnableFilter(typeId)) {
                this.filterEnabled[typeId] = true;

                if (this.GetH5Filter(typeId).Profile == Filter.ProfileType.Compression) {
                    this.postConditionCompressionActivated();
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Disables the filter.
        /// </summary>
        /// <param name="typeId">The type identifier.</param>
        public bool DisableFilter(Filter.TypeId typeId) {

            if (this.filterEnabled.ContainsKey(typeId) && this.filterEnabled[typeId] == true) {

                switch (typeId) {
                    case Filter.TypeId.GZIP:
                    this.filterEnabled[typeId] = false;
                    this.postConditionCompressionDeactivated();
                    break;

                    default:
                    this.filterEnabled[typeId] = false;
                    break;
                };

                return true;
            }

            return false;
        }

        private bool checkShufflingEnablePrecondition() {
            return this.availableFilters.Any(f => f.Value.Profile == Filter.ProfileType.Compression && this.filterEnabled[f.Key]);
        }

        private bool checkGzipEnablePrecondition() {
            return !this.availableFilters.Any(f => f.Value.Profile == Filter.ProfileType.Compression && this.filterEnabled[f.Key] && f.Key != Filter.TypeId.GZIP);
        }

        private void postConditionCompressionDeactivated() {

            if (this.filterEnabled.ContainsKey(Filter.TypeId.SHUFFLING) && this.filterEnabled[Filter.TypeId.SHUFFLING] == true) {
                this.filterEnabled[Filter.TypeId.SHUFFLING] = false;
            }
        }

        private void postConditionCompressionActivated() {

            if (availableFilters.Any(f => f.Value.Profile == Filter.ProfileType.Shuffling && !this.filterEnabled[f.Key])) {
                this.filterEnabled[Filter.TypeId.SHUFFLING] = true;
            }
        }
    } // class
} // namespace
