/*
 * Holds one launchable resource and derives a display title that stays distinct when titles
 * repeat. SetStoreWebTitles scans the whole list for each resource, so its cost grows with the
 * square of the list length; a title that appears once is copied unchanged.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Connectors.Contracts;

namespace Connectors.StoreFront.Helpers.StoreFrontApi.Entities
{
    public class AvailableResource
    {
        public string Id { get; set; }
        public string ICAAddress { get; set; }
        public string Title { get; set; }
        public string StoreWebTitle { get; set; }
        public RemoteSessionTypes RemoteSessionType { get; set; }

        /// <summary>
        /// Use for Visual Studio object visualization.
        /// </summary>
        /// <returns>Needed string.</returns>
        [ExcludeFromCodeCoverage]
        public override string ToString() => Title ?? "<no title>";

        public static void SetStoreWebTitles(List<AvailableResource> resources)
        {
            foreach (var resource in resources)
            {
                var duplicates = resources.Where(x => x.Title == resource.Title).ToList();
                if (duplicates.Count < 2)
                {
                    resource.StoreWebTitle = resource.Title;
                    continue;
                }

                // Numbers follow list order starting at 1: three resources titled "Mail" become
                // "Mail (1)", "Mail (2)" and "Mail (3)". IndexOf matches by reference, since
                // Equals is not overridden here.
                var index = duplicates.IndexOf(resource) + 1;

                resource.StoreWebTitle = $"{resource.Title} ({index})";
            }
        }
    }
}
