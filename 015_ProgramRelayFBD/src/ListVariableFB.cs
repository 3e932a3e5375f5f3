/*
 * Gives a property grid a closed drop-down of variable names for load and store function-block
 * elements.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace ProgramRelayFBD {

    internal sealed class ListVariableFB : StringConverter {

        public override bool GetStandardValuesSupported(ITypeDescriptorContext? context) => true;
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext? context) => true;

        public override StandardValuesCollection? GetStandardValues(ITypeDescriptorContext? context) {
            if (context?.Instance is ElementLoadFB.PropertyElementLoadFB propElement) {
                // Only a parent whose type is exactly ElementStoreFB gets StoreVariableFbNames,
                // and subclasses get LoadVariableFbNames; null or empty names are dropped from
                // either list.
                if (propElement.ReferenceToElement is ElementBlock blockFB)
                    return new StandardValuesCollection(((propElement.ParentElement.GetType() == typeof(ElementStoreFB) ? blockFB.StoreVariableFbNames : blockFB.LoadVariableFbNames)).FindAll(item => !string.IsNullOrEmpty(item)));
            }
            // Any other instance or referenced element gets an empty list, and because the values
            // are exclusive nothing can be picked.
            return new StandardValuesCollection(default(List<string>));
        }

    }

}
