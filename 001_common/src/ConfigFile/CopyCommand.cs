/*
 * Holds the project, source, destination, file name, language and Win32 flag for one copy step.
 */
namespace _ConfigFile {

    public class CopyCommand {
        public string sProject;
        public string sSource;
        public string sDestination;
        public string sFileName;
        public string sLanguage;
        public bool isWin32Mode;
    }
}
