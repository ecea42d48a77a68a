/*
 * Carries one switch's data for the UI; only the on flag can change after construction.
 */
using EcoManageLibs.Backend;

namespace EcoManageLibs.UIInterfaces
{
    public class UISwitchObject
    {
        readonly public int         id;
        readonly public string      name;
        readonly public GroupType   groupType;
        /// <summary>
        /// Public and writable, unlike id, name and groupType.
        /// </summary>
        public          bool        on;

        public UISwitchObject(int id, bool on, string name, GroupType groupType){
            this.id        = id;
            this.on        = on;
            this.name      = name;
            this.groupType = groupType;
        }
    }
}
