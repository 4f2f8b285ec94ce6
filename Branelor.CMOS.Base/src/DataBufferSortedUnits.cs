/*
 * Keeps a list of sorted neuron units under the shared lock and raises Modified after Add, Cleared
 * after Clear, and Modified then Finished after Set, each raised after the lock is released.
 */
using Branelor.Hdf5.FileIO;
using System;
using System.Collections.Generic;

namespace Branelor.CMOS.Base
{
    public class DataBufferSortedUnits : DataBufferBase
    {
        public static string Type = "SortedUnitsData";
        public static Guid TypeID = new Guid("A45D5566-3060-4484-B001-6DE2CBBF6113");

        private List<NeuronUnit> units;

        public DataBufferSortedUnits(Identifier ownerID, string instance)
            : base(ownerID, new Identifier(Type, TypeID, instance, Guid.NewGuid()))
        {
            units = new List<NeuronUnit>();
        }

        public void Add(NeuronUnit unit)
        {
            lock (update)
            {
                units.Add(unit);
            }

            Notify(enState.Modified);
        }

        public override void Clear()
        {
            lock (update)
            {
                units.Clear();
            }

            Notify(enState.Cleared);
        }

        /// <summary>
        /// Returns the stored list itself, not a copy, so the lock covers only the handoff and
        /// callers share the list with later Add and Clear calls.
        /// </summary>
        public List<NeuronUnit> Get()
        {
            lock (update)
            {
                return units;
            }
        }

        public void Set(List<NeuronUnit> newUnits)
        {
            lock (update)
            {
                units = newUnits;
            }

            Notify(enState.Modified);
            Notify(enState.Finished);
        }
    }
}
