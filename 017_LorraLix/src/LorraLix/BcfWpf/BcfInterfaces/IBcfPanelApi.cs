using BcfWpf;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace LorraLix.BcfWpf.BcfInterfaces {

    /// <summary>
    /// Contract the host design application fulfils so the panel can reach the open document, the
    /// camera, the screen and the document storage.
    /// </summary>
    public interface IBcfPanelApi {

        /// <summary>
        /// Callback to activate the BCF Panel (re-establish call between the actual Autodesk Revit document and BcfManager via documentIdentifier)
        /// </summary>
        /// <param name="bcfPanelInstance">BCF Panel instance</param>
        /// <param name="documentIdentifier">Unique document identifier</param>
        void BcfPanApi_ActivateDocument(BcfWpfWindow bcfPanelInstance, object documentIdentifier);

        /// <summary>
        /// Callback to de-activate the BCF Panel (disconnect from the actual Autodesk Revit document)
        /// </summary>
        /// <param name="bcfPanelInstance">BCF Panel instance</param>
        void BcfPanApi_DeactivateDocument(BcfWpfWindow bcfPanelInstance);

        /// <summary>
        /// If a BCF Panel is closed the topics are saved into the document registry and then the BCF window is closed
        /// </summary>
        /// <param name="bcfPanelInstance">BCF Panel instance</param>
        /// <param name="documentIdentifier">Unique document identifier</param>
        void BcfPanApi_CloseDocument(BcfWpfWindow bcfPanelInstance, object documentIdentifier);

        /// <summary>
        /// If the Autodesk Revit document is saved, the BCF Panel topics are saved into the document registry
        /// </summary>
        /// <param name="bcfPanelInstance">BCF Panel instance</param>
        /// <param name="documentIdentifier">Unique document identifier</param>
        /// <param name="isAutosave">Boolean flag defining if the document was saved automatically by the CAD application</param>
        void BcfPanApi_SaveDocument(BcfWpfWindow bcfPanelInstance, object documentIdentifier, bool isAutosave);

        /// <summary>
        /// Callback defining what actions need to be performed once a command ended
        /// </summary>
        /// <param name="commandName">Name of command</param>
        void BcfPanApi_CommandEnded(BcfWpfWindow bcfPanelInstance, string commandName);

        /// <summary>
        /// Callback to set optimal perspective camera angle while the BCF Panel is appearing
        /// </summary>
        void BcfPanApi_SetOptimalAnglePerspectiveCameraByBcfPanelAppearing(BcfWpfWindow bcfWpfWindowPanelInstance);

        /// <summary>
        /// Given a CustomViewpoint to the Autodesk Revit api and apply the given settings in Autodesk Revit
        /// </summary>
        /// <param name="viewpoint">Viewpoint to apply</param>
        void BcfPanApi_ApplyViewpoint(BcfElementClasses.CustomViewpoint viewpoint);

        /// <summary>
        /// Create a CustomViewpoint given visible and not visible element unique ids and store given visible shading colors from view
        /// </summary>
        /// <param name="visibleComponents">Dictionary of ALL visible element unique ids from model with transparency in [0.0..1.0] and used color</param>
        /// <param name="notVisibleComponents">List of element unique ids</param>
        void BcfPanApi_CreateViewpoint(ref Dictionary<string, Dictionary<byte, HashSet<string>>> visibleComponents,
                                       ref HashSet<string> notVisibleComponents);

        /// <summary>
        /// Defines in which way the Autodesk Revit document shows the BCF Panel notifiactions
        /// </summary>
        /// <param name="text">Notification</param>
        void BcfPanApi_ShowNotification(string text);

        /// <summary>
        /// Gets the paths of all Imported IfcLinks of the Document that is currently open
        /// </summary>
        /// <returns>List of file name extensions of Imported IfcLinks</returns>
        List<string> BcfPanApi_GetImportedIfcPaths();

        /// <summary>
        /// Write any data type into the hosting document, under a given key
        /// </summary>
        /// <param name="documentIdentifier">Object identyfing the document</param>
        /// <param name="dataIdentifier">Object identifying type of data to be stored and used as a key to retrieve it in future</param>
        /// <param name="data">Data to store; needs to be a serializable object</param>
        /// <returns>True if success; False if failed to write</returns>
        bool BcfPanApi_WriteDataToDocument(object documentIdentifier, object dataIdentifier, object data);

        /// <summary>
        /// Write data from file to the hosting document, under a given key
        /// </summary>
        /// <param name="externalFileName">Path to file with content</param>
        /// <param name="documentIdentifier">Object identyfing the document</param>
        /// <param name="dataIdentifier">Object identifying type of data to be stored and used as a key to retrieve it in future</param>
        /// <returns>True if success; False if failed to write</returns>
        bool BcfPanApi_WriteDataFromExternalFileToDocument(string externalFileName, object documentIdentifier, object dataIdentifier);

        /// <summary>
        /// Read data to file from the hosting document, with a corresponding key
        /// </summary>
        /// <param name="documentIdentifier">Object identyfing the document</param>
        /// <param name="dataIdentifier">Object identifying type of data to be stored and used as a key to retrieve it in future</param>
        /// <param name="externalFileName">Path to file for writing content to</param>
        /// <returns>True if success; False if failed to write</returns>
        bool BcfPanApi_ReadDataFromDocumentToExternalFile(object documentIdentifier, object dataIdentifier, string externalFileName);

        /// <summary>
        /// Write list of string file names into the document under a unique key
        /// </summary>
        /// <param name="documentIdentifier">Object identifying the document</param>
        /// <param name="dataIdentifier">Object identifying the type of data to be stored and used as a key to retrieve it in future</param>
        /// <param name="bcfFileNames">List of file paths</param>
        /// <returns>True if sucess; False if failed to write</returns>
        bool BcfPanApi_WriteBcfFileIdentifiersToDocument(object documentIdentifier, object dataIdentifier, List<string> bcfFileNames);

        /// <summary>
        /// Read bcf file names from the document from a unique key
        /// </summary>
        /// <param name="documentIdentifier">Object identifying the document</param>
        /// <param name="dataIdentifier">Object identifying the type of data to be retrieved</param>
        /// <param name="bcfFileNames">Out list of file paths</param>
        bool BcfPanApi_ReadBcfFileIdentifiersFromDocument(object documentIdentifier, object dataIdentifier, out List<string> bcfFileNames);

        /// <summary>
        /// Read the canvas (screen) and store the shot into a byte[]
        /// </summary>
        /// <returns>byte[] representing the canvas or NULL if failed to handle call</returns>
        byte[] BcfPanApi_GetByteRepresentedScreenshot();


        /// <summary>
        /// Get information needed in the process of creating a snapshot
        /// </summary>
        /// <param name="eye">Point3D that represents the eye coordinates in window</param>
        /// <param name="target">Point3D that represents the target coordinates in window</param>
        /// <param name="up">Vector3D with direction</param>
        /// <param name="isPerspective">Boolean flag defining if camera is a Perspective or Orthogonal</param>
        /// <param name="scaleOrAngle">Double representing vertical field of view in degrees (if camera is perspective) OR representing view scale (if camera is orthogonal)</param>
        /// <returns>True if active camera found, false otherwise</returns>
        bool BcfPanApi_GetCamera(out Point3D eye, out Point3D target, out Vector3D up, out bool isPerspective, out double scaleOrAngle);

        /// <summary>
        /// Get current viewname
        /// </summary>
        /// <returns>string representing viewname in Autodesk Revit</returns>
        string BcfPanApi_GetActiveSheetName();

        /// <summary>
        /// Sets the document SAVED flag to FALSE (Document Has Unsaved Changes)
        /// </summary>
        void BcfPanApi_Changed();

        /// <summary>
        /// Sets the document SAVED flag before saving a document 
        /// </summary>
        void BcfPanApi_InitSaveDocument();

        /// <summary>
        /// Set Theme for the ACR context if not running, otherwise handles the ThemeChanged action
        /// </summary>
        /// <param name="bcfPanelInstance">BCF Panel Instance</param>
        /// <param name="isDark">true if Dark Theme selected in Autodesk Revit</param>
        /// <param name="backgroundBrush">Backgorund brush depending on Theme and used to set layout background in BCF</param>
        /// <param name="textBrush">Text brush depending on Theme and used to set text foreground color in BCF </param>
        /// <param name="inactiveTextBrush">SECONDARY Text brush depending on Theme and used to set text foreground color in BCF on disabled controls </param>
        void BcfPanApi_RunThemeChangedActions(BcfWpfWindow bcfPanelInstance, bool isDark, SolidColorBrush backgroundBrush, SolidColorBrush textBrush, SolidColorBrush inactiveTextBrush);
    }
}
