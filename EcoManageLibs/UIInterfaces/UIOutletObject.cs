/*
 * Carries one outlet's data for the UI: id, name and group type are readonly after construction,
 * while topOn and bottomOn stay writable.
 */
using EcoManageLibs.Backend;

namespace EcoManageLibs.UIInterfaces {
    public class UIOutletObject {
        readonly public int         id;
        readonly public string      name;
        readonly public GroupType   groupType;
        /// <summary>
        /// The two flags are independent, so top and bottom can differ, such as topOn true with
        /// bottomOn false.
        /// </summary>
        public          bool        topOn;
        public          bool        bottomOn;

        /// <summary>
        /// The parameter order is id, both flags, name, groupType, which differs from the field
        /// declaration order.
        /// </summary>
        public UIOutletObject(int id, bool topOn, bool bottomOn, string name, GroupType groupType){
            this.id        = id;
            this.topOn     = topOn;
            this.bottomOn  = bottomOn;
            this.name      = name;
            this.groupType = groupType;
        }
    }
}
