/*
 * Swaps a resource path for another before Resources.Load. Init stores the project's resource
 * settings, and each LoadResource then passes its path through Redirect, which tries the exact
 * redirections before the folder ones.
 */
using UnityEngine;

namespace TaldaRio
{
    /// <summary>
    /// Loads resources through the redirections of the project settings (a resource, or a whole folder, read from another path).
    /// </summary>
    public static class Redirector
    {
        private static ProjectSettings.ResourceSettingsEntry resourceSettings;

        public static void Init(ProjectSettings settings)
        {
            resourceSettings = settings.GameSettings.ResourceSettings;
        }

        public static Object LoadResource(string path)
        {
            return Resources.Load(Redirect(path));
        }

        private static string Redirect(string path)
        {
            // Until Init has run there is no table, so paths load as given.
            if (resourceSettings == null)
            {
                return path;
            }

            // An exact match wins over any folder match, and within each list the first match is
            // used.
            foreach (var redirection in resourceSettings.ResourceRedirectors)
            {
                if (redirection.Original == path)
                {
                    return redirection.Redirector;
                }
            }

            foreach (var redirection in resourceSettings.ResourceFolderRedirectors)
            {
                // The added slash keeps folder "ui" from matching "uikit/x"; Original "ui" and
                // Redirector "themes/ui" turn "ui/icon" into "themes/ui/icon".
                if (path.StartsWith(redirection.Original + "/"))
                {
                    return redirection.Redirector + path.Substring(redirection.Original.Length);
                }
            }

            return path;
        }
    }
}
