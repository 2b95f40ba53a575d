/*
 * Collects, by reflection over the executing assembly, every type with an interface assignable to
 * IUBIKActivity or IUBIKNestableActivity, and returns the list sorted by simple type name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CYVIVEX.WorkflowBase;

namespace CYVIVEX.Interface.Module.OLEDB
{
    public static class CYVIVEXActivities
    {
        public static List<Type> ActivityList()
        {
            List<Type> activityTypes = new List<Type>();
            foreach (Type type in System.Reflection.Assembly.GetExecutingAssembly().GetTypes())
            {
                // A type matches when any interface it implements is one of these two or derives
                // from one of them.
                if (type.GetInterfaces().Any(x =>
                                   typeof(IUBIKActivity).IsAssignableFrom(x) || typeof(IUBIKNestableActivity).IsAssignableFrom(x)))
                {
                    activityTypes.Add(type);
                }
            }
            activityTypes.Sort(delegate (Type t1, Type t2)
            { return t1.Name.CompareTo(t2.Name); });
            return activityTypes;
        }
    }
}
