// Plain stand-in for the Google Calendar API client (Google.Apis.Calendar.v3, not served by the registry):
// Execute hands back the event and records it in the server's log through SystemMessage.
using System;
using System.Collections.Generic;
using System.Linq;
using Google.Apis.Calendar.v3.Data;
using Google.Apis.Services;

namespace Google.Apis.Calendar.v3
{
    public class CalendarService
    {
        /// <summary>
        /// The initializer is ignored here, while the library's service uses it for credentials.
        /// </summary>
        public CalendarService(BaseClientService.Initializer initializer)
        {
            Events = new EventsResource();
        }

        public EventsResource Events { get; private set; }

        public static class Scope
        {
            public const string Calendar = "https://www.googleapis.com/auth/calendar";
        }
    }

    public class EventsResource
    {
        public InsertRequest Insert(Event body, string calendarId)
        {
            return new InsertRequest { Body = body, CalendarId = calendarId };
        }

        public class InsertRequest
        {
            public Event Body { get; set; }
            public string CalendarId { get; set; }
            public bool? SendNotifications { get; set; }

            /// <summary>
            /// This only logs the event and returns Body. The library's Execute posts the event and
            /// returns the event the API created.
            /// </summary>
            public Event Execute()
            {
                new WebLibs.SystemMessage("Google Calendar", CalendarId, string.Format("event \"{0}\" at {1:u} for {2}{3}", Body.Summary, Body.Start.DateTime,
                    string.Join(",", Body.Attendees.Select(a => a.Email)), SendNotifications == true ? ", notified" : ""));
                return Body;
            }
        }
    }
}

namespace Google.Apis.Calendar.v3.Data
{
    public class Event
    {
        public string Summary { get; set; }
        public string Location { get; set; }
        public EventDateTime Start { get; set; }
        public EventDateTime End { get; set; }
        public IList<string> Recurrence { get; set; }
        public IList<EventAttendee> Attendees { get; set; }
    }

    public class EventAttendee
    {
        public string Email { get; set; }
    }

    public class EventDateTime
    {
        public DateTime? DateTime { get; set; }
        public string TimeZone { get; set; }
    }
}
