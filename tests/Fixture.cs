using System;
using System.Linq;
using Services;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// One services stand-in for the whole run, joined in once; each test gives it a new state.
    /// </summary>
    public static class Online
    {
        private static readonly Lazy<StandIn> service = new Lazy<StandIn>(() =>
        {
            StandIn standIn = new StandIn();
            standIn.Register();
            return standIn;
        });

        public static StandIn Start(State state)
        {
            service.Value.State = state;
            return service.Value;
        }

        /// <summary>
        /// Sixty "guitar lesson" videos g01..g60 on the channel "teacher", the later ones newer and
        /// more viewed, and two piano videos: p1, older, more viewed and private, and p2.
        /// </summary>
        public static State Catalogue()
        {
            State state = new State();
            DateTime day = new DateTime(2020, 1, 1);
            state.Videos.AddRange(Enumerable.Range(1, 60).Select(n => new CatalogueVideo
            {
                Id = "g" + n.ToString("00"), Title = "guitar lesson " + n, Channel = "teacher", Tags = { "guitar", "guitar lesson" },
                Description = "Lesson " + n, Category = 10, Published = day.AddDays(n), Views = n * 10, Likes = n, Comments = 2 * n
            }));
            state.Videos.Add(new CatalogueVideo { Id = "p1", Title = "piano basics", Channel = "keys", Published = day, Views = 100, Private = true });
            state.Videos.Add(new CatalogueVideo { Id = "p2", Title = "piano scales", Channel = "keys", Published = day.AddDays(1), Views = 50, Likes = 5, Category = 27 });
            state.Channels.Add(new Channel { Name = "teacher", Subscribers = 1200, Views = 3400 });
            return state;
        }
    }
}
