/*
 * Reads attributes of the VariableMetaType enum members through a reflection cache built once in
 * the static constructor, and walks the section tree of an IVariablesCatalog. Path building
 * follows Parent links upward, while child enumeration asks the catalog for children recursively
 * in depth-first pre-order. Removal collects each section's whole subtree and deletes it leaves
 * first, optionally unlinking variables before each section goes.
 */
namespace ProgramRelayFBD;

using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using System.Collections.Generic;

using DomainLayer.VariableDescriptors;
using DomainLayer.Helper;

using Properties;

internal static class VariableMetaTypeExtensions
{
	private static readonly Dictionary<VariableMetaType, FieldInfo> _variableMetaTypeMembers;

	static VariableMetaTypeExtensions()
	{
		// Maps each enum value to its field, and ToDictionary throws if two members share a value.
		_variableMetaTypeMembers = typeof(VariableMetaType)
			.GetFields(BindingFlags.Public|BindingFlags.Static)
			.ToDictionary(mi=> (VariableMetaType) mi.GetValue(null), fi=>fi);
	}

	private static TAttribute GetEnumValueAttribute<TAttribute>(this VariableMetaType metaType)
		where TAttribute : Attribute
		=> _variableMetaTypeMembers[metaType].GetCustomAttribute<TAttribute>();

	/// <summary>
	/// The TypeConverter attribute on each member is reused to carry the name of its variable-info
	/// type.
	/// </summary>
	internal static Type GetVariableInfoType(this VariableMetaType meta) => Type.GetType(meta.GetEnumValueAttribute<TypeConverterAttribute>().ConverterTypeName);
	internal static string GetDisplayName(this VariableMetaType meta) => Resources.ResourceManager.GetString(meta.GetEnumValueAttribute<DisplayAttribute>().Name);

	/// <summary>
	/// SingleOrDefault gives null when no section lists the variable and throws if more than one
	/// does.
	/// </summary>
	internal static VariableCatalogSection GetVariableCatalogSection(this IVariablesCatalog variablesCatalog, BaseVariableInfo variableInfo)
		=> variablesCatalog.GetSections(t => t.VariableIds.Contains(variableInfo.UniqueId)).SingleOrDefault();

	internal static string GetFullPath(this VariableCatalogSection variableCatalogSection, char delimiter = '\\')
	{
		if (variableCatalogSection == null)
			return string.Empty;

		List<VariableCatalogSection> parents = new();

		for (var parent = variableCatalogSection; parent != null; parent = parent.Parent)
			parents.Add(parent);

		// Names are gathered from this section up to the root and then reversed, so Root > A > B
		// yields "Root\A\B".
		return string.Join(delimiter.ToString(), parents.Select(t => t.Name).Reverse());
	}

	internal static IEnumerable<VariableCatalogSection> GetAllChildren(this VariableCatalogSection root, IVariablesCatalog catalog, bool includeRoot = false)
	{
		if (includeRoot)
			yield return root;

		foreach (var child in GetAllChildren(catalog.GetChildren(root), catalog))
			yield return child;
	}

	private static IEnumerable<VariableCatalogSection> GetAllChildren(this IEnumerable<VariableCatalogSection> sections, IVariablesCatalog catalog)
	{
		foreach (var child in sections)
		{
			yield return child;

			foreach (var ch in GetAllChildren(catalog.GetChildren(child), catalog))
				yield return ch;
		}
	}

	public static void RemoveAllFromCatalog(this IEnumerable<VariableCatalogSection> sections, IVariablesCatalog catalog, bool force = false)
	{
		foreach (var section in sections)
		{
			var all = section
				.GetAllChildren(catalog, includeRoot: true)
				.ToList();

			while (all.Any())
			{
				// Only sections the catalog reports as childless are removed in a pass, so a
				// parent waits for a later pass until its children are gone.
				var leafs = all
					.Where(s => !catalog.GetChildren(s).Any())
					.ToList()
					;
				
				foreach (var leaf in leafs)
				{
					if (force &&  leaf.VariableIds != null)
					{
						// The ids are copied first because unlinking may change VariableIds during
						// the loop.
						foreach(var id in leaf.VariableIds.ToList())
							catalog.VariableRemoveLink(leaf, id);
					}

					catalog.Remove(leaf);

					all.Remove(leaf);
				}
			}
		}
	}
}
