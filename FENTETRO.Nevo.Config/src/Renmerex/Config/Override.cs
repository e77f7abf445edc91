using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Config;
using FENTETRO.Nevo.ObjectStore;

namespace FENTETRO.Nevo.Config
{
    /// <summary>
    /// Namespace for Code to modify the user interface after it has been loaded from template.
    /// For customarily updating of codesets & labels, etc.
    /// </summary>
    static public class Override
    {
        /// <summary>
        /// Always returns true; a failed override is skipped, never reported.
        /// </summary>
        static public bool Imbue(List<string> overrides, Page[] pages)
        {
            foreach(var o in overrides)
            {
                try { Imbue(o, pages); }
                catch (Exception) { /* a failed override is skipped */ }
            }

            return true;
        }
        static public bool Imbue(string Override, Page[] pages)
        {
            if (Override == null || pages == null) throw new ArgumentNullException();

            Match m = null;
            // Regex is thread-safe, so the lock only serializes these match calls.
            lock (Matcher) { m = Matcher.Match(Override); }

            // Patterns are in the form pageindex/controlid/propname[key].subname='value'
            // proper patterns will at least have the page index to resolve to an object
            // and the control id; if we can resolve the object (control) well move
            // forward to resolve the propname, which is what we override
            if (!m.Success) return false;

            // Figure out what the user wants to assign
            var assignS = m.Groups["assign"].Value;
            // A pattern that resolves no control or has an empty assignment is a no-op that
            // returns false.
            if (string.IsNullOrEmpty(assignS)) return false;


            // Resolve the object (control) the override applies to
            Control c = ResolveObject(m, pages);
            if (c == null) return false;

            // Several assignments may share one override, e.g. "0/play/Label='Go';Icon='x'".
            foreach (Match mAssign in Assign.Matches(assignS))
            {
                object Target = null;
                PropertyInfo p = ResolveControl(mAssign, c, out Target);

                if (p != null && Target != null)
                {
                    SetProperty(mAssign.Groups["value"].Value, Target, p);
                }
            }

            return true;
        }

        static public PropertyInfo ResolveControl(Match match, Control control, out object target)
        {
             if (match == null || control == null)
                throw new ArgumentNullException();

             target = null;
        
            // Resolve the object we want to set
            var propS = match.Groups["prop"].Value;
            var keyS = match.Groups["key"].Value;
            var secS = match.Groups["sec"].Value;

            // prop with no [key] sets a Control property, e.g. Label='Play'.
            if (!string.IsNullOrEmpty(propS) && string.IsNullOrEmpty(keyS)) 
            {
                // Set a property on the control
                Type t = typeof(Control);
                target = control;
                return t.GetProperty(propS);
            }
            else if (!string.IsNullOrEmpty(propS) && !string.IsNullOrEmpty(keyS) && !string.IsNullOrEmpty(secS))
            {
                // Set a property on an event inside a control

                // Is there any?
                if (control.Events == null || control.Events.Count == 0) return null;

                // Find the Anchor named in the KeyS
                var findEvent = control.Events.Where( s => s.Anchor == (Anchor)Enum.Parse( typeof(Anchor), keyS));
                if (findEvent == null || findEvent.Count() == 0) return null;

                Event e = findEvent.First();
                if (e == null) return null;

                // Set a property on that Event
                Type t = typeof(Event);
                target = e;
                return t.GetProperty(secS);
            }

            // Not obviously resolved anything
            return null;
        }

        /// <summary>
        /// Pull page index & control id out of match and find the control in pages
        /// </summary>
        /// <returns></returns>
        static public Control ResolveObject(Match match, Page[] pages)
        {
            if (match == null || pages == null) throw new ArgumentNullException();
            // An unknown property name gives null from GetProperty, so that assignment is skipped.
            if (match.Groups.Count < 3) return null;
           
            // pattern is pageindex/control reference/

            var nameS = match.Groups["name"].Value;
            var cidS = match.Groups["cid"].Value;

            if (string.IsNullOrEmpty(nameS) || string.IsNullOrEmpty(cidS)) return null;

            int name;
            // The digits-only regex group is used, but a value past int range makes int.Parse
            // throw.
            name = int.Parse(nameS);

            // Resolve the page
            if (pages.Length < (name+1)) return null;
            
            // Resolve the control
            Control sc = pages[name].FindControlByCId(cidS);
            if (sc == null) return null;

            return sc;
        }

        /// <summary>
        /// Takes a Value in String form, and sets the string to become the given value of the given
        /// type (p), and sets the specified object's corresponding property to that value.
        /// </summary>
        /// <param name="Value"></param>
        /// <param name="Target"></param>
        /// <param name="p"></param>
        static public void SetProperty(string Value, object Target, PropertyInfo p)
        {
            if (Value == null || Target == null || p == null) throw new ArgumentNullException();
            if (!p.CanWrite) throw new InvalidOperationException("Cannot set property requested.");
            
            // convert value into Value2
            object Value2 = null;
            // String properties are assigned directly, without parsing.
            if (string.Compare(p.PropertyType.FullName, Value.GetType().FullName) == 0)
            {
                Value2 = Value;
            }
            else if (p.PropertyType.IsEnum)
            {
                // Enum values are matched case-sensitively; an unknown name throws.
                Value2 = Enum.Parse(p.PropertyType, Value, false);
            }
            else
            {
                // Use the type's static Parse(string) method
                MethodInfo parsingMethod = p.PropertyType.GetMethod("Parse", new Type[] { typeof(string) });

                if (parsingMethod != null)  Value2 = parsingMethod.Invoke(null, new object[] { Value });
                else throw new InvalidOperationException("No parser for type " + p.PropertyType.ToString());
            }

            // Set the corresponding value
            p.SetValue(Target, Value2, null);
        }

        /// <summary>
        /// Captures page index, control id and the rest, e.g. "1/btn3/Label='Go'" gives name 1, cid
        /// btn3.
        /// </summary>
        static public Regex Matcher = new Regex("\\s*/?\\s*(?<name>\\d+)\\s*/\\s*(?<cid>[^\\s/]+)\\s*/\\s*(?<assign>.*)",
            RegexOptions.IgnoreCase);

        /// <summary>
        /// Values are in single quotes and cannot themselves contain a quote; the trailing
        /// semicolon is optional.
        /// </summary>
        static public Regex Assign = new Regex("(?<prop>\\w+)(\\[(?<key>\\w+)])?(\\.(?<sec>\\w+))?\\s*=\\s*'(?<value>[^']+)'\\s*;?");
    }
}
