/*
 * Minimal component site that answers service requests for the project settings repository
 * supplied at construction. Components on this site reach that repository by calling GetService
 * with IProjectSettingsModelRepository, and every other service type yields null. The other ISite
 * members hold fixed values: Component stays null, DesignMode stays false, Name is a plain
 * settable property, and Container is a new empty container created for each site.
 */
namespace ProgramRelayFBD.InfrastructureLayer.PresentationLayer.PropertyGrid;

#region Using Directives

using ProgramRelayFBD.DomainLayer;
using System;
using System.ComponentModel;
using Nevron.UI.WinForm.Controls;

#endregion //Using Directives

#region PropertyPanelSite
/// <summary>
/// PropertyPanelSite class that simply provides services to the NPropertyPanel
/// </summary>
public sealed class PropertyPanelSite : ISite
{
   //---------------------------------------------------------------------------------
   #region Properties
   //---------------------------------------------------------------------------------

   #region Container
   /// <summary>
   /// Exposes a container for associated components.
   /// </summary>
   public IContainer Container { get; } = new System.ComponentModel.Container();
   #endregion

   #endregion // Properties


   //---------------------------------------------------------------------------------
   #region Constructors and Initializers
   //---------------------------------------------------------------------------------

   public PropertyPanelSite( IProjectSettingsModelRepository projectSettingsModelRepo )
   {
      // A null repository is rejected here, so GetService never returns null for the one type it
      // supports.
      _projectSettingsModelRepo = projectSettingsModelRepo ?? throw new ArgumentNullException( nameof( projectSettingsModelRepo ) );
   }
   //---------------------------------------------------------------------------------
   #endregion // Constructors and Initializers


   //---------------------------------------------------------------------------------
   #region ISite Implementation
   //---------------------------------------------------------------------------------

   /// <summary>
   /// Returns a service instance that can provide that type of interface
   /// </summary>
   public object GetService( Type serviceType )
   {
      // This is an exact type comparison, so a request for any other type, even a related one,
      // does not match.
      if ( serviceType == typeof( IProjectSettingsModelRepository ) )
      {
         return _projectSettingsModelRepo;
      }

      // Returning null for an unknown type follows the IServiceProvider convention that the
      // service is unavailable.
      return null;
   }

   #region Component
   public IComponent Component { get; }
   #endregion

   #region DesignMode
   public bool DesignMode { get; }
   #endregion

   #region Name
   public string Name { get; set; }
   #endregion
   //---------------------------------------------------------------------------------
   #endregion // ISite Implementation

   private readonly IProjectSettingsModelRepository _projectSettingsModelRepo;
}
#endregion // PropertyPanelSite
