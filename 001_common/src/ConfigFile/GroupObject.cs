/*
 * Pairs a CD path with an install path, both starting empty.
 */
namespace _ConfigFile {

    public class GroupObject {
        public string sCDPath;
        public string sInstallPath;

        public GroupObject() {
            sCDPath = "";
            sInstallPath = "";
        }
    }
}
