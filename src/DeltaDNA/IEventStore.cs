using System;
using System.Collections.Generic;

namespace DeltaDNA
{    
    /// <summary>
    /// Interface for event stores, which provide basic push and pull operations on
    /// a FIFO data structure.
    /// </summary>
    public interface IEventStore : IDisposable
    {
        /// <summary>
        /// Puts the object at the last position.
        /// </summary>
        /// <param name="obj">The object to be added.</param>
        /// <returns>True if the event was stored.</returns>
        bool Push(string obj);

        /// <summary>
        /// Transfers any objects from the first list to the second if the second is empty.  Typical
        /// implementations will just swap the list order if the second is empty.
        /// </summary>
        /// <returns>True if the data structure was modified, otherwise false.</returns>
        bool Swap();

        /// <summary>
        /// Get the first group of events.
        /// </summary>
        List<string> Read();

        /// <summary>
        /// Pulls entries off of the second list.  It should pull as 
        /// close to QueueLimit size as it can, however other constraints
        /// like surpassing the AuthorisedRequestLimit may produce a size 
        /// smaller.
        /// </summary>
        void ClearOut();

        /// <summary>
        /// Pulls entries off of both lists.  It should pull as 
        /// close to QueueLimit size as it can, however other constraints
        /// like surpassing the AuthorisedRequestLimit may produce a size 
        /// smaller.
        /// </summary>
        void ClearAll();
    }
}
