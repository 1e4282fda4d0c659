namespace Utils {
    public class Debugger {
        /// <summary>
        /// Writes a trace message to the debug output.
        /// </summary>
        public static void WriteIf(string message) {
            System.Diagnostics.Debug.WriteLine(message);
        }
    }
}
