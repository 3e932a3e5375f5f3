/*
 * View contract exposing a single event for document creation.
 */
using System;

namespace Vizualization
{
    interface IVisualizationView
    {
        event EventHandler CreatingDocument;
    }
}
