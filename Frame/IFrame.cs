using System;

namespace Frame
{
    /// <summary>
    /// What the program sets on the host before it loads.
    /// </summary>
    public interface IFrame
    {
        /// <summary>
        /// The page the content frame starts on (pack URI).
        /// </summary>
        string IndexPage { get; set; }

        string Title { get; set; }

        /// <summary>
        /// The window icon (pack URI).
        /// </summary>
        string Icon { get; set; }

        /// <summary>
        /// Runs once the application exists, before the login.
        /// </summary>
        Action Starting { get; set; }

        /// <summary>
        /// Logs in, loads the plug-ins and shows the main window; returns when it closes.
        /// </summary>
        void Load();
    }
}
