/*
 * Wraps a caller-supplied list of variable references so that every access goes through one
 * private lock. Add and AddRange append only entries the list does not already contain, as judged
 * by IndexOf equality. GetReferences hands out a snapshot array. Remove and RemoveAll delete
 * entries under the same lock. The list is kept by reference, not copied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.Proxies
{
    public sealed class SafeReferenceCounter
    {
        #region Fields
        private readonly IList<BaseReferenceToVariableDescriptor> _referenceCounter;
        private readonly object _referencesLock = new object();
        #endregion

        #region Constructors
        public SafeReferenceCounter(IList<BaseReferenceToVariableDescriptor> referenceCounter)
        {
            if(referenceCounter == null)
                throw new ArgumentNullException(nameof(referenceCounter));
            _referenceCounter = referenceCounter;
        }
        #endregion

        #region Methods

        #region NonPublic methods
        internal void Add(BaseReferenceToVariableDescriptor reference)
        {
            Monitor.Enter(_referencesLock);
           
            if (_referenceCounter.IndexOf(reference) < 0)
            {
                _referenceCounter.Add(reference);
            }

            Monitor.Exit(_referencesLock);
        }

        internal void AddRange(IEnumerable<BaseReferenceToVariableDescriptor> references)
        {
            // The incoming sequence is materialised before the lock is taken, so any lazy
            // enumeration of the caller's sequence runs outside the lock.
            var referencesArray = references.ToArray();
            Monitor.Enter(_referencesLock);
            // The Where filter is evaluated item by item while the list grows, so duplicates
            // inside one batch are also dropped: a batch of [a, a] added to an empty list leaves
            // just [a].
            foreach (var reference in referencesArray.Where(r => _referenceCounter.IndexOf(r) < 0))
            {
                _referenceCounter.Add(reference);
            }

            Monitor.Exit(_referencesLock);
        }

        internal IEnumerable<BaseReferenceToVariableDescriptor> GetReferences()
        {
            Monitor.Enter(_referencesLock);
            // The copy lets callers enumerate the result after the lock is released, without
            // seeing later changes to the list.
            var references = _referenceCounter.ToArray();
            Monitor.Exit(_referencesLock);
            return references;
        }

        internal bool Remove(BaseReferenceToVariableDescriptor reference)
        {
            Monitor.Enter(_referencesLock);
            var result = _referenceCounter.Remove(reference);
            Monitor.Exit(_referencesLock);
            return result;
        }

        /// <summary>
        /// A null predicate clears the whole list. Matches are copied out first so the list is not
        /// changed while it is being enumerated. Example: with [a, b, c] and a predicate matching b
        /// and c, it returns 2 and leaves [a].
        /// </summary>
        internal int RemoveAll(Predicate<BaseReferenceToVariableDescriptor> predicate = null)
        {
            Monitor.Enter(_referencesLock);
            var itemCollection = predicate != null
                ? _referenceCounter.Where(item => predicate(item)).ToList()
                : _referenceCounter.ToList();
            foreach (var item in itemCollection)
            {
                _referenceCounter.Remove(item);
            }
            Monitor.Exit(_referencesLock);
            return itemCollection.Count;
        }
        #endregion

        #endregion
    }
}
