/*
 * Type converter that turns a property into a fixed drop-down of storage elements on the active
 * layer and maps the chosen text back to its element. GetStandardValues fills the name-to-element
 * map that ConvertFrom reads, so the list must be built before a choice is converted. Subclasses
 * refill the same map with other elements.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.IO.Ports;
using System.ComponentModel;
using Nevron.Dom;
using Nevron.Filters;
using Nevron.Collections;

namespace ProgramRelayFBD
{
	internal class FindElementVarStore : TypeConverter
	{
		/// <summary>
		/// Cleared and rebuilt only while a document is open, keyed by each element's ToString.
		/// </summary>
		protected Dictionary<string,Element> listElements = new Dictionary<string, Element>();
		
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
		    return true;
		}

		public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
		{
		    return true;
		}		
		
		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			DrawingDocument document = Program.ptrForm.GetActiveDocument();
			
			if( document != null )
			{
				listElements.Clear();
				
				NNodeList list = document.ActiveLayer.Children(new NInstanceOfTypeFilter(typeof(ElementVarSTORE)));
				foreach( ElementVarSTORE item in list)
				{
					listElements[item.ToString()] = item;
				}
			}
			
		    return new StandardValuesCollection(listElements.Keys);
		}
	
	    public override bool CanConvertFrom(ITypeDescriptorContext context,Type sourceType)
	    {
	    	return true;
	    }

	    public override object ConvertFrom(ITypeDescriptorContext context,System.Globalization.CultureInfo culture, object value)
	    {
		    var item = context.Instance as PropertyBase;
		    
		    if( item != null)
		    {
		    	var childProperty = item.GetChildProperty(context);
		    	var prop = childProperty as ValueProperty;
		    	if( prop != null )
		    	{
		    		Element element = null;
		    		// Text not in the map leaves element null, so the property is set to null
		    		// rather than failing.
		    		listElements.TryGetValue(value.ToString(),out element);
					prop.Value = element;
					prop.PerformValueChange();
					return prop;
		    	}
		    	else
		    	{
		    		// Without a value property, the text converts straight to the descriptor's
		    		// property type.
		    		return System.Convert.ChangeType(value,context.PropertyDescriptor.PropertyType);
		    	}
		    }
		    return base.ConvertFrom(context,culture,value);
	    }
	}
}
