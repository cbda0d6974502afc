using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames.BasicApi.Events
{
    /// <summary>Access to events. </summary>
    public interface IEventsClient
    {
        /// <summary>
        /// Fetches all of the events for the current player.
        /// </summary>
        /// <param name="source">The source of the events.</param>
        /// <param name="callback">Callback to indicate fetch status and to supply data</param>
        void FetchAllEvents(DataSource source, Action<ResponseStatus, List<IEvent>> callback);

        /// <summary>Fetches the event with the specified ID.</summary>
        /// <param name="source">The source of the event.</param>
        /// <param name="eventId">the event ID</param>
        /// <param name="callback">Callback to indicate fetch status and to supply data</param>
        void FetchEvent(DataSource source, string eventId, Action<ResponseStatus, IEvent> callback);

        /// <summary>Increments the specified event by the specified number of steps.</summary>
        /// <param name="eventId">the event ID</param>
        /// <param name="stepsToIncrement">The number of steps to increment.</param>
        void IncrementEvent(string eventId, uint stepsToIncrement);
    }
}
