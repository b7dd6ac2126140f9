/*
 * Keeps a list of navigation requests sorted by priority and shows the key hints of only the
 * highest-priority one, using pooled NavigationKeyDisplay objects. RequestNavigation adds a
 * request and re-sorts the list, and Update drops requests whose KeepAlive check fails. Both then
 * go through Refresh to ShowNavigation, which always ends the row with the help key.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
using UserInterface;

namespace UserInterface
{
    public class GameNavigationWindow : MonoBehaviour
    {
        [SerializeField]
        private GameObject navigationKeyDisplay;

        [SerializeField]
        private RectTransform navigationKeysContainer;

        private ComponentPool<NavigationKeyDisplay> displaysPool;

        private void OnEnable()
        {
            Refresh();
        }

        private void Update()
        {
            // Walks backwards so that RemoveAt does not shift entries that are still to be
            // checked. Only losing index 0 changes what is shown, so only then is Refresh called.
            for (int i = requests.Count - 1; i > -1; i--)
            {
                if (!requests[i].KeepAlive())
                {
                    requests.RemoveAt(i);
                    if(i == 0)
                    {
                        Refresh();
                    }
                }
            }
        }

        private void Refresh()
        {
            StringBuilder sb = new StringBuilder("Navigation refresh. Requests: " + requests.Count + ". Priorities: ");
            foreach (var req in requests)
            {
                sb.Append(req.Priority);
                sb.Append(' ');
            }
            Debug.Log(sb);

            if (requests.Count > 0)
            {
                // The requests list is sorted by descending Priority, so index 0 holds the highest
                // value.
                ShowNavigation(requests[0].KeyDescriptions);
            }
            else
            {
                ShowNavigation(new List<KeyDisplayData>());
            }
        }

        private List<KeyDisplayData> visibleToUser;

        private void ShowNavigation(List<KeyDisplayData> keysData)
        {
            // Showing the same list object again skips the rebuild. The empty list from Refresh is
            // a new object on each call, so it is always redrawn.
            if(visibleToUser == keysData)
            {
                return;
            }
            visibleToUser = null;
            visibleToUser = keysData;

            if (displaysPool == null)
            {
                displaysPool = new ComponentPool<NavigationKeyDisplay>(navigationKeyDisplay);
            }
            
            // Disable previous
            displaysPool.SetPooledActive(false);

            // Show navigation for help
            for (int i = keysData.Count - 1; i > -1; i--)
            {
                SetNavigationKey(keysData[i]);
            }

            SetNavigationKey(new KeyDisplayData(RedefinableID.Help, new LocalizeConfig("Help/NAV_HELP")), true);
        }

        private void SetNavigationKey(KeyDisplayData key, bool help = false)
        {
            displaysPool.GetObj(navigationKeysContainer).SetNavigationKey(key, help);
        }

        List<NavigationRequest> requests = new List<NavigationRequest>();

        public void RequestNavigation(NavigationRequest r)
        {
            // A new request replaces any request with an equal Priority, so at most one request
            // exists for each priority value.
            for (int i = requests.Count - 1; i > -1; i--)
            {
                if (requests[i].Priority == r.Priority)
                {
                    requests.RemoveAt(i);
                }
            }

            requests.Add(r);

            // For example, priorities 1000, 5 and 2000 are reordered to 2000, 1000, 5.
            requests = requests.OrderBy(a => -a.Priority).ToList();

            Refresh();
        }
    }
}
