using System;
using System.Windows.Forms;
using ParamObj;

namespace InstrumentInterface
{
	/// <summary>
	/// Edits one measurement command, held as a ParamObject, through a user interface.
	/// </summary>
	public interface IEditMeasureSettings
	{
        /// <summary>
        /// Does not reflect the actual identity of the instrument for which the measurement command settings will be
        /// applied, only the editor user interface.
        /// </summary>
        int TypeOfInstrumentThisEditorIsFor { get; }

        /// <summary>
        /// Represents a Measurement Command
        /// </summary>
        ParamObject Command { get; set; }

        /// <summary>
        /// Changes are applied immediatley, else you need to call UpdateParameterObject() to commit changes to the measurement command
        /// </summary>
        bool SendChangesImmediatley { get; set; }

        /// <summary>
        /// Allows you to hide controls that are not relevent.
        /// </summary>
        int WhatControlsToDisplay { get; set; }

        /// <summary>
        /// used by method to pass whatever it needs up or down the stream...  i.e. an instance of the
        /// Spectro Client.
        /// Under some circumstances we need to query the active instrument to determine what AE commands are 
        /// enabled, or what device configurations are available... not sure here.
        /// </summary>
        Object AppContext { get; set; }
   	
        /// <summary>
        /// Always call this before attempting to update the command to ensure that all the visible controls contain
        /// valid values that COULD POSSIBLY HAVE BEEN VALID!! (that means that the visible controls must have been set 
        /// with valid values in the past)
        /// </summary>
       	bool CreateCommandToEdit();
       
        /// <summary>
        /// Apply changes from UI controls to the underlying command.
        /// </summary>
       	void UpdateCommand(Object AppContext);

        /// <summary>
        /// Update the UI controls from the contents of the underlying command.
        /// It might be used if the contents of the command are changed and the controls 
        /// do not get updated
        /// </summary>
       	void UpdateControls(Object AppContext);
	}
}
