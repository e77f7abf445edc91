/*
 * Tags the value kind of an app setting: none, string, boolean, integer, long, float, double or
 * binary.
 */
using System;
using System.Reflection;

namespace FENTETRO.Nevo {
    [Obfuscation(Exclude=true)]
    public enum AppSettingType {
        None = 0,
        String=1,
        Boolean=2,
        Integer=3,
        Long=4,
        Float=5,
        Double=6,
        Binary=7
    }
}
