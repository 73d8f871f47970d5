/*
 * Holds one launch condition's names, selection state and type, whose type starts as the literal
 * "#stop".
 */
namespace _ConfigFile {

    public class LaunchCondition {
        public string sInternalName;
        public string sDisplayName;
        public bool isSelected;
        public string sType;

        public LaunchCondition() {
            sInternalName = "";
            sDisplayName = "";
            isSelected = false;
            sType = "#stop";
        }
    }
}
