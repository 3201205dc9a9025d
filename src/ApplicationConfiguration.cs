namespace FenvaBex {
    static class ApplicationConfiguration {
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern bool SetProcessDPIAware();

        /// <summary>
        /// Must run before any window is created, because SetCompatibleTextRenderingDefault throws
        /// once one exists.
        /// </summary>
        public static void Initialize() {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // net48 has no SetHighDpiMode: this is its system-aware DPI mode.
            SetProcessDPIAware();
        }
    }
}
