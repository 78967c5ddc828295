/*
 * Draws the live preview and handles the button and undo events of the trimmed offset command.
 * RefreshTransientGraphics builds every preview frame: a dotted segment, the source curves in gray
 * when they are to be erased, and the candidate offset curves. OnUndo and OnExit change the shared
 * selection and exit state, and the point-input loops in the main file check that state to decide
 * whether to keep asking for input.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using Pelvira.AplicationServices;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Graphics;

using Res	=	Renlelia.Properties.Resources;

namespace Renlelia
{
	partial class TrimmedOffsetCommand
	{
		/// <summary>
		/// Draws the preview in one Show call, in this order: the dotted segment with its given
		/// color, the gray copies of the source geometry, then the offset curves. A null curves
		/// list still shows the dotted segment.
		/// </summary>
		private void RefreshTransientGraphics( List<Curve3d> curves, LineSeg3d dottedSeg, Color segColor )
		{
			List<EntityGeometry>	colorGraphics	=	new List<EntityGeometry>();

			var segGeom				=	new EntityGeometry( dottedSeg );
			// Line type 6 is used here for the dotted cursor segment.
			segGeom.LineType		=	6;
			segGeom.Color			=	segColor;
			colorGraphics.Add( segGeom );

			// The source geometry is shown in gray only when the Erase option is on, because those
			// are the entities the click will remove.
			if( m_erase )
				foreach( var geom in m_selectedGeometry.m_geomArr )
				{
					var borderGeom		=	geom.Geometry;
					borderGeom.Color	=	Color.Gray;
					colorGraphics.Add( borderGeom );
				}

			if( curves != null )
				foreach( var geom in from p in curves select new EntityGeometry( p ) )
				{
					// Each preview curve gets the color, line type, line type scale and weight of
					// the first source entity, so it looks like the result that a click would
					// create.
					m_selectedGeometry.CopyGeomProperties( geom );
					colorGraphics.Add( geom );
				}

			m_transientGraphics.Show( colorGraphics );
		}

		private void OnErase()
		{
			GetTextCommand( m_YesNoCommands, Res.TOC_EraseLabel );
		}

		private void OnLayer()
		{
			GetTextCommand( m_layerSelectCommands, Res.TOC_LayerLabel );
		}

		private void OnMultiply( object o, CommandEventArgs e )
		{
			// Clears Continue and sets m_multiple. On the next pass of the point loop, the button
			// set without Multiple is shown, and every successful click no longer ends the loop.
			e.Continue	=	false;
			m_multiple	=	true;
		}

		private void OnUndo( object o, CommandEventArgs e )
		{
			// Only offsets made during this run of the command are on the stack. An empty stack
			// gives a notification instead.
			if( m_undoStack.Count > 0 )
			{
				McUndoPoint undo	=	m_undoStack.Pop();
				undo.Undo( true );

				undo.Dispose();

				e.Continue			=	false;

				// With the selection set to null, the inner point loop in
				// SelectObjectAndOffsetPointMode stops, and the user is asked to select an object
				// again.
				m_selectedGeometry	=	null; // отменили исходную геометрию
				m_selectedGeometryList.Clear();
			}
			else
				McContext.ShowNotification( Res.TOC_UndoEndNotify );
		}

		private bool HasSelectedGeometryInDocument()
		{
			// Returns true when nothing is selected, or when at least one source entity has a
			// non-null DocumentID. It returns false only when every source entity lacks one.
			if( m_selectedGeometry == null )
				return true;

			foreach( var geom in m_selectedGeometry.m_geomArr )
				if( false == geom.DbEntity.DocumentID.IsNull )
					return true;
			return false;
		}

		private void OnExit( object o, CommandEventArgs e )
		{
			// m_exit is checked by both loops in SelectObjectAndOffsetPointMode, so Exit ends the
			// whole point and selection cycle.
			e.Continue	=	false;
			m_exit		=	true;
		}

		private void GetTextCommand( CommandsSetup cSetup, string promt )
		{
			cSetup.GetTextCommand( m_jig, promt );
		}
	}
}
