/*
 * Connects the host platform to three dockable panels, IFC, BCF and CheckIM, when the library
 * loads, and registers the platform commands those panels trigger. InitializeUI creates each tab
 * inside its own try block and keeps each panel instance in a static field. For the BCF panel it
 * also subscribes platform document, theme and command events and wires the panel's API events to
 * the BcfPanApi_ methods. Those methods move cameras, sheets, screenshots, binary document data
 * and lists of visible or selected IFC objects between the panel and the platform. Several flows
 * run through named commands: state is left in a static field or on the IFC panel, ExecuteCommand
 * is called, and the matching cmd_ method consumes that state and resets it.
 */
#region using

using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using Newtonsoft.Json;
using BcfInterfaces = LorraLix.BcfWpf.BcfInterfaces;

using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.AplicationServices;
using Pelvira.BimAccess;
using Pelvira.Runtime;
using Pelvira.Geometry;
using LorraLix.BcfWpf;

#endregion

namespace DalmeDex
{
	#region class Initializer

	/// <summary>
	/// Инициализатор во время загрузки библиотеки.
	/// </summary>
	public partial class Initializer : IUIExtensionApplication, BcfInterfaces.IBcfPanelApi
	{
		/// <summary>
		/// Static map from a document's ID to its IFC representation, shared by the whole class.
		/// InitializeUI checks it to decide whether the document that was already active at load
		/// time still needs its activation actions.
		/// </summary>
		private static Dictionary<McObjectId, IfcWpf.IfcDocRep> m_docReps = new Dictionary<McObjectId, IfcWpf.IfcDocRep>();

		/// <summary>
		/// Same kind of map as DocReps, but exposed separately as DocRepsModal for modal documents.
		/// </summary>
		private static Dictionary<McObjectId, IfcWpf.IfcDocRep> m_docRepsModal = new Dictionary<McObjectId, IfcWpf.IfcDocRep>();

		/// <summary>
		/// Filled through the out parameter of the IFC panel wrapper constructor in InitializeUI.
		/// It stays null if that constructor throws, so callers check it for null, usually through
		/// IsPanelInstanceNullOrModal.
		/// </summary>
		private static IfcWpf.IfcWpfWindow m_ifcPanelInstance = null;

		/// <summary>
		/// Интерфейс связи с панелью IFC.
		/// </summary>
		public static IfcWpf.IfcWpfWindow IfcPanelInstance { get { return m_ifcPanelInstance; } }

		/// <summary>
		/// Set only when the platform is the mechanical application with none of the
		/// ElektroKomplekt configuration flags. Every BcfPanApi_ handler and global event handler
		/// treats null as "no BCF panel" and does nothing.
		/// </summary>
		private static BcfWpfWindow m_bcfPanelInstance = null;

		/// <summary>
		/// Интерфейс связи с панелью BCF.
		/// </summary>
		public static BcfWpfWindow BcfPanelInstance { get { return m_bcfPanelInstance; } }

		/// <summary>
		/// Set only when the McBIM option CheckToolEnable equals 1. Otherwise it stays null and
		/// SetDocumentChangedByCheckIMPanel does nothing.
		/// </summary>
		private static CheckIM.CheckIMWindow m_checkIMPanelInstance = null;

		/// <summary>
		/// Интерфейс связи с панелью CheckIM.
		/// </summary>
		public static CheckIM.CheckIMWindow CheckIMPanelInstance { get { return m_checkIMPanelInstance; } }

		/// <summary>
		/// Признак выполнения экспорта правил или отчетов.
		/// </summary>
		public static bool m_isRulesOrReportsExportInProgress;

		/// <summary>
		/// Точка обзора BCF, которая применяется к объектам модели.
		/// </summary>
		private static BcfElementClasses.CustomViewpoint m_bcfViewpointForApplying;

		/// <summary>
		/// Карта соответствия между документом и представлением IFC.
		/// </summary>
		public static Dictionary<McObjectId, IfcWpf.IfcDocRep> DocReps { get { return m_docReps; } }

		/// <summary>
		/// Карта соответствия между модальным документом и представлением IFC.
		/// </summary>
		public static Dictionary<McObjectId, IfcWpf.IfcDocRep> DocRepsModal { get { return m_docRepsModal; } }

		/// <summary>
		/// Свидетельствует об отсутствии панели IFC.
		/// </summary>
		public static bool IsPanelInstanceNullOrModal()
		{
			// A modal IFC panel counts the same as a missing one, so every command guarded by this
			// check exits before touching the panel.
			return (IfcPanelInstance == null || IfcPanelInstance.IsModal);
		}

		/// <summary>
		/// Устанавливает признак того, что текущий документ был изменен панелью CheckIM.
		/// </summary>
		public static void SetDocumentChangedByCheckIMPanel()
		{
			// Changes made while the panel is still activating a document are not counted as user
			// edits, so the flag is not set during activation.
			if ((CheckIMPanelInstance != null) && !CheckIMPanelInstance.IsDocumentActivationInProgress)
			{
				var ifcDocRep = CheckIMPanelInstance.GetActiveDocRep();

				// The flag is set only on its first change from false to true. Later calls for the
				// same document therefore do not run the DocumentChanged command again.
				if ((ifcDocRep != null) && !ifcDocRep.IsDocumentChangedByCheckIMPanel)
				{
					ifcDocRep.IsDocumentChangedByCheckIMPanel = true;
					// Running this command is how the platform learns about the change;
					// cmd_documentChanged below is the registered command and has an empty body.
					McContext.ExecuteCommand("DocumentChanged");
				}
			}
		}

		/// <summary>
		/// Инициализация интерфейса плагина.
		/// </summary>
		public void Initialize()
		{
			// Makes the resource strings used in notifications and dialogs follow the platform's
			// current culture.
			Properties.Resources.Culture = McContext.GetCulture();
		}

		/// <summary>
		/// Деинициализация интерфейса плагина.
		/// </summary>
		public void Terminate()
		{
			// Only the IFC panel is disposed here; the BCF and CheckIM instances are left as they
			// are.
			if (IfcPanelInstance != null)
				IfcPanelInstance.Dispose();
		}

		/// <summary>
		/// Инициализация UI- таба.
		/// </summary>
		public void InitializeUI()
		{
			// The outer try catches only failures outside the inner blocks, such as getting the
			// tab manager. Each tab has its own try block, so a failure in one tab does not stop
			// the others from being created.
			try
			{
				var tm = McContext.GetTabManager();
				if (tm == null)
					return;

				try
				{
					// Добавим в менеджер вкладку IFC.
					var panel1 = new LorraLix.IfcWpf.PanelWrapperIfc(out m_ifcPanelInstance);
					// The out parameter fills m_ifcPanelInstance before the tab is added. If the
					// wrapper constructor throws, the field stays null and the IFC tab is not
					// added.
					tm.Add(panel1, "IFC", "IFC", McContext.MainIcon);
				}
				catch (Exception ex)
				{
					McContext.DebugOutputMessage(ex);
				}

				try
				{
					// The configuration ID is treated as a bit mask. The BCF tab is created only
					// if ANDing it with the three ElektroKomplekt flags gives 0. If the
					// configuration includes even one of them, such as ElektroKomplektAutomation,
					// the result is non-zero and no BCF tab or BCF event wiring is created.
					if (McContext.ApplicationID == ApplicationID.mcadMechanical &&
						(((int)McContext.ConfigurationID & (int)(
						ConfigurationID.ElektroKomplekt
						| ConfigurationID.ElektroKomplektPowerSupply
						| ConfigurationID.ElektroKomplektAutomation)) == 0))
					{
						// Добавим в менеджер вкладку BCF.
						var panel2 = new BcfWpf.PanelWrapperBcf(out m_bcfPanelInstance);
						// Event subscription below depends on the out parameter having produced an
						// instance, so a wrapper that yields null leaves the platform events
						// unsubscribed.
						tm.Add(panel2, "BCF", "BCF", McContext.MainIcon);

						if (BcfPanelInstance != null)
						{
							// Установим обработчики событий приложения.
							GlobalEvents.ActivateDocument += GlobalEvents_ActivateDocument;
							// These handlers are attached once, here. If InitializeUI ran twice,
							// each event would be handled twice.
							GlobalEvents.DeactivateDocument += GlobalEvents_DeactivateDocument;
							GlobalEvents.CloseDocument += GlobalEvents_CloseDocument;
							GlobalEvents.SaveDocument += GlobalEvents_SaveDocument;
							GlobalEvents.CustomEvent += GlobalEvents_CustomEvent;
							GlobalEvents.CommandEnded += GlobalEvents_CommandEnded;

							// Установим свойства, методы и события
							BcfPanelInstance.BcfPanApi_ActivatePanel += BcfPanApi_ActivatePanel;
							BcfPanelInstance.BcfPanApi_ApplyViewpoint += BcfPanApi_ApplyViewpoint;
							BcfPanelInstance.BcfPanApi_CreateViewpoint += BcfPanApi_CreateViewpoint;
							BcfPanelInstance.BcfPanApi_ShowNotification += BcfPanApi_ShowNotification;
							BcfPanelInstance.BcfPanApi_GetImportedIfcPaths += BcfPanApi_GetImportedIfcPaths;
							BcfPanelInstance.BcfPanApi_WriteDataToDocument += BcfPanApi_WriteDataToDocument;
							BcfPanelInstance.BcfPanApi_WriteDataFromExternalFileToDocument += BcfPanApi_WriteDataFromExternalFileToDocument;
							BcfPanelInstance.BcfPanApi_WriteBcfFileIdentifiersToDocument += BcfPanApi_WriteBcfFileIdentifiersToDocument;
							BcfPanelInstance.BcfPanApi_ReadBcfFileIdentifiersFromDocument += BcfPanApi_ReadBcfFileIdentifiersFromDocument;
							BcfPanelInstance.BcfPanApi_ReadDataFromDocumentToExternalFile += BcfPanApi_ReadDataFromDocumentToExternalFile;
							BcfPanelInstance.BcfPanApi_GetByteRepresentedScreenshot += BcfPanApi_GetByteRepresentedScreenshot;
							BcfPanelInstance.BcfPanApi_GetCamera += BcfPanApi_GetCamera;
							BcfPanelInstance.BcfPanApi_GetActiveSheetName += BcfPanApi_GetActiveSheetName;
							BcfPanelInstance.BcfPanApi_Changed += BcfPanApi_Changed;
							BcfPanelInstance.BcfPanApi_InitSaveDocument += BcfPanApi_InitSaveDocument;

							// Установим параметры темы
							SetBcfPanelPlatformThemeColors(BcfPanelInstance);
						}
					}
				}
				catch (Exception ex)
				{
					McContext.DebugOutputMessage(ex);
				}

				try
				{
					// The third argument names the option section and 0 is the default, so the
					// CheckIM tab appears only when the option is explicitly 1.
					if (McContext.GetIntOption("CheckToolEnable", 0, "McBIM") == 1)
					{
						// Добавим в менеджер вкладку CheckIM.
						var panel = new CheckIM.PanelWrapperCheckIM(out m_checkIMPanelInstance);
						tm.Add(panel, "CheckIM", "CheckIM", McContext.MainIcon);
					}
				}
				catch (Exception ex)
				{
					McContext.DebugOutputMessage(ex);
				}

				try
				{
					// Сделаем вызов действий, которые должны были быть выполнены
					// при активации документа, который стал активным до загрузки плагина.
					var activeDoc = McDocument.ActiveDocument;
					if (activeDoc != null)
					{
						var activeDocId = activeDoc.ID;
						// A document that already has an entry in DocReps is taken as already
						// activated and is skipped.
						if (!activeDocId.IsNull && !DocReps.ContainsKey(activeDocId))
						{
							// The IFC and BCF activations are wrapped separately, so a failure in
							// the IFC panel does not block the BCF panel.
							try
							{
								if (IfcPanelInstance != null)
								{
									IfcPanelInstance.RunActivateDocumentActions(activeDocId);
								}
							}
							catch (Exception ex)
							{
								McContext.DebugOutputMessage(ex);
							}

							try
							{
								if (BcfPanelInstance != null)
								{
									// The McObjectId is converted to a Guid because
									// BcfPanApi_ActivateDocument accepts only a boxed Guid as the
									// identifier.
									BcfPanApi_ActivateDocument(BcfPanelInstance, activeDocId.ToGuid());
								}
							}
							catch (Exception ex)
							{
								McContext.DebugOutputMessage(ex);
							}
						}
					}
				}
				catch (Exception ex)
				{
					McContext.DebugOutputMessage(ex);
				}
			}
			catch (Exception ex)
			{
				McContext.DebugOutputMessage(ex);
			}
		}

		#region Methods for creating BCF files

		#region Interface methods

		/// <summary>
		/// Событие, которое возникает при активации панели.
		/// </summary>
		public void BcfPanApi_ActivatePanel()
		{
			// When the BCF panel appears, the perspective camera is forced to the panel's optimal
			// angle, and the user is warned if it changes.
			try
			{
				// Установка оптимального угла перспективной камеры при отображении BCF панели
				BcfPanApi_SetOptimalAnglePerspectiveCameraByBcfPanelAppearing(BcfPanelInstance);
			}
			catch (Exception ex)
			{
				McContext.DebugOutputMessage(ex);
			}
		}

		/// <summary>
		/// Снимок главного окна платформы для точки обзора (PNG); null, если окна нет.
		/// </summary>
		public byte[] BcfPanApi_GetByteRepresentedScreenshot()
		{
			// Control.FromHandle returns null when the handle does not belong to a Windows Forms
			// control, so the method returns null instead of a screenshot.
			var window = Control.FromHandle(McContext.MainWindowHandle);
			if (window == null)
				return null;

			// The bitmap has the window's full size and is disposed after it is converted to
			// bytes, so only the byte array outlives this block.
			using (var bitmap = new Bitmap(window.Width, window.Height))
			{
				window.DrawToBitmap(bitmap, new Rectangle(0, 0, window.Width, window.Height));
				return Utils.ConvertBitmapToByteArray(bitmap);
			}
		}

		/// <summary>
		/// Событие, которое возникает при активации документа.
		/// </summary>
		public void BcfPanApi_ActivateDocument(BcfWpfWindow bcfWpfWindowPanelInstance, object documentIdentifier)
		{
			// Identifiers of any type other than a boxed Guid are silently ignored; the global
			// event handlers and InitializeUI always pass ToGuid() results.
			if ((bcfWpfWindowPanelInstance != null) &&
				(documentIdentifier is Guid))
			{
				bcfWpfWindowPanelInstance.BcfPanApi_RunActivateDocumentActions((Guid)documentIdentifier);
			}
		}

		/// <summary>
		/// Событие, которое возникает при деактивации документа.
		/// </summary>
		public void BcfPanApi_DeactivateDocument(BcfWpfWindow bcfWpfWindowPanelInstance)
		{
			// Deactivation carries no document identifier; the panel resolves what to deactivate
			// itself.
			if (bcfWpfWindowPanelInstance != null)
			{
				bcfWpfWindowPanelInstance.BcfPanApi_RunDeactivateDocumentActions();
			}
		}

		/// <summary>
		/// Событие, которое возникает при закрытии документа.
		/// </summary>
		public void BcfPanApi_CloseDocument(BcfWpfWindow bcfWpfWindowPanelInstance, object documentIdentifier)
		{
			// Only called from GlobalEvents_CloseDocument, and only for the document that is
			// active at that moment.
			if ((bcfWpfWindowPanelInstance != null) &&
				(documentIdentifier is Guid))
			{
				bcfWpfWindowPanelInstance.BcfPanApi_RunCloseDocumentActions((Guid)documentIdentifier);
			}
		}

		/// <summary>
		/// Событие, которое возникает при сохранении документа.
		/// </summary>
		public void BcfPanApi_SaveDocument(BcfWpfWindow bcfWpfWindowPanelInstance, object documentIdentifier, bool isAutosave)
		{
			// isAutosave is passed through unchanged, so the panel can treat automatic saves
			// differently from user saves.
			if ((bcfWpfWindowPanelInstance != null) &&
				(documentIdentifier is Guid))
			{
				bcfWpfWindowPanelInstance.BcfPanApi_RunSaveDocumentActions((Guid)documentIdentifier, isAutosave);
			}
		}

		/// <summary>
		/// Событие, которое возникает при выполнении команды.
		/// </summary>
		public void BcfPanApi_CommandEnded(BcfWpfWindow bcfWpfWindowPanelInstance, string commandName)
		{
			// Nothing happens unless the BCF tab is currently visible, so commands run while the
			// panel is hidden cause no warnings or camera changes.
			if ((bcfWpfWindowPanelInstance == null) ||
				(bcfWpfWindowPanelInstance.PanelWrapper == null) ||
				!Utils.GetTabVisibility(bcfWpfWindowPanelInstance.PanelWrapper))
				return;

			if (string.IsNullOrWhiteSpace(commandName))
				return;

			// Command names are compared after lowercasing, so "FitPerspectiveView" and
			// "fitperspectiveview" both match.
			var commandNameLower = commandName.ToLower();

			if ((bcfWpfWindowPanelInstance != null) &&
				(commandNameLower == "ApplyBcfSceneToModelObjects".ToLower()))
			{
				// This command is run by BcfPanApi_ApplyViewpoint. Once it finishes, the panel
				// reports any IFC paths from the viewpoint that are missing in the model.
				bcfWpfWindowPanelInstance.BcfPanApi_ShowNotExistIfcPathsWarning();
			}

			// Fitting a perspective view can change the camera angle. Any angle other than the
			// panel's optimal one, even a tiny difference in the double, is reset and the user is
			// notified.
			if (commandNameLower == "fitperspectiveview")
			{
				var platformActiveDocument = McDocument.ActiveDocument;
				if (platformActiveDocument != null)
				{
					var platformActiveView = platformActiveDocument.ActiveView;
					Point3d eye_mm = default(Point3d);
					Point3d target_mm = default(Point3d);
					Vector3d upDir = default(Vector3d);
					bool isPerspective = false;
					double scaleOrAngle = 0D;
					// The eye, target and up direction read here are passed back unchanged, so
					// only the angle is changed.
					platformActiveView.GetCamera(ref eye_mm, ref target_mm, ref upDir, ref isPerspective, ref scaleOrAngle);
					if (scaleOrAngle != bcfWpfWindowPanelInstance.PlatformPerspCamOptimalAngle)
					{
						SetOptimalAnglePerspectiveCamera(platformActiveView, eye_mm, target_mm, upDir);
						ShowPerspectiveCameraAngleChangedWarning();
					}
				}
			}
		}

		/// <summary>
		/// Установка оптимального угла перспективной камеры при отображении BCF панели.
		/// </summary>
		public void BcfPanApi_SetOptimalAnglePerspectiveCameraByBcfPanelAppearing(BcfWpfWindow bcfWpfWindowPanelInstance)
		{
			// Same visibility guard as BcfPanApi_CommandEnded, so the camera is not touched while
			// the BCF tab is hidden.
			if ((bcfWpfWindowPanelInstance == null) ||
				(bcfWpfWindowPanelInstance.PanelWrapper == null) ||
				!Utils.GetTabVisibility(bcfWpfWindowPanelInstance.PanelWrapper))
				return;

			var platformActiveDocument = McDocument.ActiveDocument;
			if (platformActiveDocument != null)
			{
				var platformActiveView = platformActiveDocument.ActiveView;
				CameraData cameraData = default(CameraData);
				if ((platformActiveView != null) &&
					platformActiveView.GetCamera(ref cameraData))
				{
					// Unlike BcfPanApi_CommandEnded, this path reads the camera through CameraData
					// and changes it only when the view is already in perspective; orthographic
					// views are left alone.
					if (cameraData.Perspective && (cameraData.ScaleOrAngle != bcfWpfWindowPanelInstance.PlatformPerspCamOptimalAngle))
					{
						SetOptimalAnglePerspectiveCamera(platformActiveView, cameraData.Eye, cameraData.Target, cameraData.UpDir);
						ShowPerspectiveCameraAngleChangedWarning();
					}
				}
			}
		}

		/// <summary>
		/// Событие, которое отображает уведомление.
		/// </summary>
		public void BcfPanApi_ShowNotification(string text)
		{
			McContext.ShowNotification(text);
		}

		/// <summary>
		/// Событие, которое применяет точку обзора к модели.
		/// </summary>
		public void BcfPanApi_ApplyViewpoint(BcfElementClasses.CustomViewpoint viewpoint)
		{
			// Without a BCF panel there is no PlatformCoefUnits or optimal angle to use, so the
			// viewpoint cannot be applied.
			if (BcfPanelInstance == null)
				return;

			if (viewpoint == null)
				return;

			var hasOrthogonalCamera = viewpoint.OrthogonalCamera != null;
			var hasPerspectiveCamera = viewpoint.PerspectiveCamera != null;
			// A viewpoint with neither camera skips sheet switching, the camera, and the
			// ApplyBcfSceneToModelObjects command.
			if (hasOrthogonalCamera || hasPerspectiveCamera)
			{
				var platformActiveDocument = McDocument.ActiveDocument;
				if (platformActiveDocument != null)
				{
					var hasSheetWithNeededName = false;

					McDocument firstModelSheet = null;

					var sheetIds = platformActiveDocument.GetSheets();

					if (sheetIds.Any())
					{
						var neededSheetName = viewpoint.SheetName;

						if (neededSheetName != null)
						{
							// Walks the sheets in order. It remembers the first model sheet seen
							// before any match, and on the first sheet whose name equals the
							// viewpoint's, it activates that sheet if it is not already active and
							// stops.
							foreach (var sheetId in sheetIds)
							{
								var currentSheetInDocuments = McDocumentsManager.GetDocument(sheetId);

								if (currentSheetInDocuments != null)
								{
									if ((firstModelSheet == null) && currentSheetInDocuments.IsModel)
									{
										firstModelSheet = currentSheetInDocuments;
									}

									if (currentSheetInDocuments.Name == neededSheetName)
									{
										hasSheetWithNeededName = true;

										// If the matching sheet is already active, or there is no
										// active sheet, nothing is activated; both branches then
										// leave the loop.
										if ((platformActiveDocument.ActiveDocSheet != null) && (currentSheetInDocuments.ID != platformActiveDocument.ActiveDocSheet.ID))
										{
											currentSheetInDocuments.Activate();
											break;
										}

										break;
									}
								}
							}
						}
						else
						{
							// With no sheet name in the viewpoint, the fallback is the first sheet
							// that resolves to a document and is a model.
							firstModelSheet = sheetIds.Select(id => McDocumentsManager.GetDocument(id)).FirstOrDefault(s => (s != null) && s.IsModel);
						}

						// Fallback: when no sheet matched the name, the first model sheet found is
						// activated, provided it differs from the active sheet. If the name
						// matched a later sheet, firstModelSheet only covers sheets scanned before
						// the match, but it is not used then anyway.
						if (!hasSheetWithNeededName && (firstModelSheet != null) && (platformActiveDocument.ActiveDocSheet != null) && (firstModelSheet.ID != platformActiveDocument.ActiveDocSheet.ID))
						{
							firstModelSheet.Activate();
						}
					}

					// The active view is read after any sheet activation above, so the camera is
					// applied to the sheet just switched to.
					var activeView = platformActiveDocument.ActiveView;
					if (activeView != null)
					{
						// If a viewpoint has both cameras, the orthogonal one wins.
						if (hasOrthogonalCamera)
						{
							var camera = viewpoint.OrthogonalCamera;
							// Positions are scaled by PlatformCoefUnits, but the up vector is not,
							// because it is only a direction. Example: with a coefficient of 1000,
							// a viewpoint at (1.5, 2, 0) becomes (1500, 2000, 0).
							var platformEye_mm = new Point3d(camera.CameraViewPoint.X, camera.CameraViewPoint.Y, camera.CameraViewPoint.Z) * BcfPanelInstance.PlatformCoefUnits;
							var platformTarget_mm = new Point3d(camera.CameraTarget.X, camera.CameraTarget.Y, camera.CameraTarget.Z) * BcfPanelInstance.PlatformCoefUnits;
							var platformUpDir = new Vector3d(camera.CameraUpVector.X, camera.CameraUpVector.Y, camera.CameraUpVector.Z);
							activeView.SetCamera(platformEye_mm, platformTarget_mm, platformUpDir, false, camera.ViewToWorldScale);
						}
						else if (hasPerspectiveCamera)
						{
							var camera = viewpoint.PerspectiveCamera;
							// The field of view must lie strictly between 0 and 180; for example 0
							// or 180 is rejected. A rejected viewpoint changes no camera and does
							// not run the scene command, because the method returns before that
							// point.
							if ((camera.FieldOfView <= 0) || (camera.FieldOfView >= 180))
							{
								McContext.ShowNotification(string.Format(
									"\n{0}\n{1} = {2}",
									Properties.Resources.IDS_SCENE_NOT_APPLIED_WRONG_CAMERA_FIELD_OF_VIEW_ANGLE,
									Properties.Resources.IDS_CAMERAS_FIELD_OF_VIEW_ANGLE,
									camera.FieldOfView));
								return;
							}

							var platformEye_mm = new Point3d(camera.CameraViewPoint.X, camera.CameraViewPoint.Y, camera.CameraViewPoint.Z) * BcfPanelInstance.PlatformCoefUnits;
							var platformTarget_mm = new Point3d(camera.CameraTarget.X, camera.CameraTarget.Y, camera.CameraTarget.Z) * BcfPanelInstance.PlatformCoefUnits;
							var platformUpDir = new Vector3d(camera.CameraUpVector.X, camera.CameraUpVector.Y, camera.CameraUpVector.Z);

							Point3d eye_mm = default(Point3d);
							Point3d target_mm = default(Point3d);
							Vector3d upDir = default(Vector3d);
							bool isPerspective = false;
							double scaleOrAngle = 0D;
							// The view's current camera is read first, so the angle can be checked
							// and corrected on the existing view before the viewpoint's camera
							// replaces it.
							activeView.GetCamera(ref eye_mm, ref target_mm, ref upDir, ref isPerspective, ref scaleOrAngle);

							var neededSetOptimalAnglePerspectiveCamera = false;
							var neededShowPerspectiveCameraAngleChangedWarning = false;
							// A perspective view at a non-optimal angle is corrected with a
							// warning. A non-perspective view is switched to the optimal
							// perspective silently. A perspective view already at the optimal
							// angle is left alone.
							if (isPerspective && (scaleOrAngle != BcfPanelInstance.PlatformPerspCamOptimalAngle))
							{
								neededSetOptimalAnglePerspectiveCamera = true;
								neededShowPerspectiveCameraAngleChangedWarning = true;
							}
							else if (!isPerspective)
							{
								neededSetOptimalAnglePerspectiveCamera = true;
							}

							if (neededSetOptimalAnglePerspectiveCamera)
							{
								SetOptimalAnglePerspectiveCamera(activeView, eye_mm, target_mm, upDir);
							}

							if (neededShowPerspectiveCameraAngleChangedWarning)
							{
								ShowPerspectiveCameraAngleChangedWarning();
							}

							// The final camera always uses the negated optimal angle, the same
							// form SetOptimalAnglePerspectiveCamera uses; the viewpoint's
							// FieldOfView is only checked above and is not passed to the view.
							activeView.SetCamera(platformEye_mm, platformTarget_mm, platformUpDir, true, -BcfPanelInstance.PlatformPerspCamOptimalAngle);
						}

						activeView.Update();
					}

					// Hands the viewpoint to cmd_applyBcfSceneToModelObjects through a static
					// field, so it must be set before the command runs; the command clears it
					// afterwards.
					m_bcfViewpointForApplying = viewpoint;
					McContext.ExecuteCommand("ApplyBcfSceneToModelObjects");
				}
			}
		}

		/// <summary>
		/// Событие, которое получает информацию по объектам модели для заполнения scb-файла.
		/// </summary>
		public void BcfPanApi_CreateViewpoint(ref Dictionary<string, Dictionary<byte, HashSet<string>>> visibleComponents, ref HashSet<string> notVisibleComponents)
		{
			// Both out collections are reset on entry, so when the IFC panel is missing or modal
			// the caller gets empty results rather than stale data.
			if (visibleComponents == null)
				visibleComponents = new Dictionary<string, Dictionary<byte, HashSet<string>>>();
			else
				visibleComponents.Clear();

			if (notVisibleComponents == null)
				notVisibleComponents = new HashSet<string>();
			else
				notVisibleComponents.Clear();

			// Если IFC-панель не открыта, то преждевременно выходим.
			if (!IsPanelInstanceNullOrModal())
			{
				var visibleNodeGuidsList = new List<McObjectId>();
				var invisibleNodeGuidsList = new List<McObjectId>();

				var ifcPanelInstance = IfcPanelInstance;
				// Заполним списки видимых и невидимых объектов (элементов схемы).
				var ifcDocRep = ifcPanelInstance.GetActiveDocRep();

				if (ifcDocRep != null)
				{
					var handlesWithIfcNodeReps = ifcDocRep.HandlesWithIfcNodeReps;
					var erasedObjectHandles = ifcDocRep.ErasedObjectHandles;
					var hiddenObjectHandles = ifcDocRep.HiddenObjectHandles;
					// Each handle known to the active IFC representation goes into exactly one
					// list: visible if it is neither erased nor hidden, otherwise invisible.
					// Handles that resolve to a null ID are dropped.
					foreach (var it in handlesWithIfcNodeReps)
					{
						var handle = it.Key;
						var nodeObjId = McObjectId.FromHandle(handle);
						if (!nodeObjId.IsNull)
						{
							if (!erasedObjectHandles.Contains(handle) && !hiddenObjectHandles.Contains(handle))
								visibleNodeGuidsList.Add(nodeObjId);
							else
								invisibleNodeGuidsList.Add(nodeObjId);
						}
					}
				}

				// The current selection is mapped to global IDs once, so the loop below can test
				// membership by key.
				var mcObjs = McObjectManager.SelectionSet.CurrentSelection;

				var visibleIfcNodeRepsDictByGuids = ifcPanelInstance.GetIfcNodeRepGlobalIds(mcObjs);

				// Builds color → selection flag → set of global IDs. The flag is Convert.ToByte of
				// the selection test, so it is 1 for selected and 0 for unselected objects.
				foreach (var pair in (ifcPanelInstance.GetIfcNodeRepGlobalIds(visibleNodeGuidsList)))
				{
					var guid = pair.Key;
					var ifcNodeRep = pair.Value;

					var nodeIsSelected = Convert.ToByte(visibleIfcNodeRepsDictByGuids.ContainsKey(guid));

					string colorHex = null;
					try
					{
						// Заполним цвет с учетом того, что цвет для объекта может быть переопределен в системе
						var ifcNodeRepObjId = ifcNodeRep.Node.Handle;
						// Only handles greater than 0 are looked up; for any other value the
						// object keeps the empty-string color key.
						if (ifcNodeRepObjId > 0)
						{
							var nodeObjId = McObjectId.FromHandle(ifcNodeRepObjId);
							if (!nodeObjId.IsNull)
							{
								var nodeObj = nodeObjId.GetObject();
								if (nodeObj != null)
								{
									var nodeDbEntity = nodeObj.Cast<McDbEntity>();
									if (nodeDbEntity != null)
									{
										var clr = nodeDbEntity.Color;
										// The color is written as eight hex digits in ARGB order.
										// Example: A=255, R=0, G=128, B=16 gives "FF008010".
										colorHex = $"{clr.A:X2}{clr.R:X2}{clr.G:X2}{clr.B:X2}";
										if (!Utils.IsHex(colorHex))
											colorHex = null;
									}
								}
							}
						}
					}
					catch (Exception ex)
					{
						McContext.DebugOutputMessage(ex);
					}
					finally
					{
						// Runs even after an exception, so every object gets a key; an object with
						// no readable color is grouped under the empty string.
						if (string.IsNullOrWhiteSpace(colorHex))
							colorHex = string.Empty;
					}


					// Example: two visible objects with color "FF008010", one selected and one
					// not, end up as "FF008010" → {1: {guidA}, 0: {guidB}}.
					if (visibleComponents.ContainsKey(colorHex))
					{
						if (visibleComponents[colorHex].ContainsKey(nodeIsSelected))
						{
							visibleComponents[colorHex][nodeIsSelected].Add(guid);
						}
						else
						{
							visibleComponents[colorHex].Add(nodeIsSelected, new HashSet<string> { guid });
						}
					}
					else
					{
						visibleComponents.Add(colorHex, new Dictionary<byte, HashSet<string>> { [nodeIsSelected] = new HashSet<string> { guid } });
					}
				}

				// Hidden and erased objects are passed on only as a flat set of global IDs, with
				// no color or selection data.
				foreach (var pair in (ifcPanelInstance.GetIfcNodeRepGlobalIds(invisibleNodeGuidsList)))
				{
					var guid = pair.Key;
					// ifcNodeRep не используем

					notVisibleComponents.Add(guid);
				}
			}
		}

		/// <summary>
		/// Метод, который возвращает пути до загруженных в Модели ifc-файлов.
		/// </summary>
		public List<string> BcfPanApi_GetImportedIfcPaths()
		{
			// Starts as an empty list, so an empty list is returned when there is no BIM access,
			// no active document, or the lookup throws.
			var ifcPaths = new List<string>();
			try
			{
				var access = McDynamicBimAccess.GetAccess();
				if (access != null)
				{
					var doc = McDocument.ActiveDocument;
					if (doc != null)
					{
						ifcPaths = access.GetImportedIfcPaths(doc.ID);
					}
				}
			}
			catch (Exception ex)
			{
				McContext.DebugOutputMessage(ex);
			}
			return ifcPaths;
		}

		/// <summary>
		/// Метод, который записывает в документ Платформы данные.
		/// </summary>
		public bool BcfPanApi_WriteDataToDocument(object documentIdentifier, object dataIdentifier, object data)
		{
			var result = false;

			// The document ID must be a boxed Guid and the key a non-blank string. The data may be
			// a byte array or null, and null is passed on to WriteBynaryData as is.
			if ((documentIdentifier is Guid) &&
				(dataIdentifier is string) &&
				(!string.IsNullOrWhiteSpace(dataIdentifier.ToString())) &&
				((data is byte[]) || (data == null)))
			{
				// The Guid is turned back into an McObjectId, the reverse of the ToGuid conversion
				// used when the platform events are forwarded to the panel.
				var platformDoc = McDocumentsManager.GetDocument(new McObjectId((Guid)documentIdentifier));
				if (platformDoc != null)
				{
					result = platformDoc.WriteBynaryData(dataIdentifier.ToString(), (byte[])data);
				}
			}

			return result;
		}

		/// <summary>
		/// Метод, который записывает в документ Платформы данные из внешнего файла.
		/// </summary>
		public bool BcfPanApi_WriteDataFromExternalFileToDocument(string externalFileName, object documentIdentifier, object dataIdentifier)
		{
			var result = false;

			// Returns false without touching any document when the file name is blank or the
			// identifiers have the wrong type.
			if (!string.IsNullOrWhiteSpace(externalFileName) &&
				(documentIdentifier is Guid) &&
				(dataIdentifier is string) &&
				(!string.IsNullOrWhiteSpace(dataIdentifier.ToString())))
			{
				var platformDoc = McDocumentsManager.GetDocument(new McObjectId((Guid)documentIdentifier));
				if (platformDoc != null)
				{
					result = platformDoc.WriteDataFromExternalFile(externalFileName, dataIdentifier.ToString());
				}
			}

			return result;
		}

		/// <summary>
		/// Метод, который записывает данные о загруженных bcf-файлах в документ.
		/// </summary>
		public bool BcfPanApi_WriteBcfFileIdentifiersToDocument(object documentIdentifier, object dataIdentifier, List<string> bcfFileNames)
		{
			// Returns false for a wrong identifier type, a blank key or a null list; an empty list
			// is accepted and stored as an empty array.
			if (!(documentIdentifier is Guid) ||
				!(dataIdentifier is string) ||
				string.IsNullOrWhiteSpace(dataIdentifier.ToString()) ||
				(bcfFileNames == null))
				return false;

			var platformDoc = McDocumentsManager.GetDocument(new McObjectId((Guid)documentIdentifier));
			if (platformDoc == null)
				return false;

			if (string.IsNullOrWhiteSpace(dataIdentifier.ToString()))
				return false;

			byte[] rawData = null;

			if (bcfFileNames != null)
			{
				// Stored layout: a version block (1, 0), then the names as a string array, then
				// the block end. BcfPanApi_ReadBcfFileIdentifiersFromDocument reads back in this
				// same order, so the two must change together.
				var mcStream = new McStream();
				if (!mcStream.PutVersion(1, 0))
					return false;

				if (!mcStream.PutStringArr(bcfFileNames.ToArray()))
					return false;

				if (!mcStream.WriteVersionBlockEnd())
					return false;

				if (!mcStream.GetRawData(out rawData))
					return false;
			}

			// The serialized block replaces whatever was stored under the same key in the
			// document.
			if (!platformDoc.WriteBynaryData(dataIdentifier.ToString(), rawData))
				return false;

			return true;
		}

		/// <summary>
		/// Метод, который считывает из документа данные о загруженных bcf-файлах.
		/// </summary>
		public bool BcfPanApi_ReadBcfFileIdentifiersFromDocument(object documentIdentifier, object dataIdentifier, out List<string> bcfFileNames)
		{
			// bcfFileNames stays null on every failure path, so callers must check the return
			// value before using it.
			bcfFileNames = null;

			if (!(documentIdentifier is Guid) ||
				!(dataIdentifier is string) ||
				string.IsNullOrWhiteSpace(dataIdentifier.ToString()))
				return false;

			var platformDoc = McDocumentsManager.GetDocument(new McObjectId((Guid)documentIdentifier));
			if (platformDoc == null)
				return false;

			if (string.IsNullOrWhiteSpace(dataIdentifier.ToString()))
				return false;

			try
			{
				var rawData = platformDoc.ReadBynaryData(dataIdentifier.ToString());
				if (rawData == null)
					return false;

				var mcStream = McStream.FromRawData(rawData);
				if (mcStream == null)
					return false;

				short versionNumber = 0;
				short versionReference = 0;

				// The version values are read to move past the block header; this method does not
				// compare them.
				if (!mcStream.ReadVersionBlockStart(out versionNumber, out versionReference))
					return false;

				// A stored null array counts as a failure, so success always comes with a non-null
				// list, which may be empty.
				if (!mcStream.GetStringArr(out string[] readStringArr))
					return false;
				else if (readStringArr != null)
					bcfFileNames = readStringArr.ToList();
				else
					return false;

				// bcfFileNames is already filled at this point, so a failure to read the block end
				// returns false while the list keeps the names read.
				if (!mcStream.ReadVersionBlockEnd())
					return false;
			}
			catch (Exception ex)
			{
				McContext.DebugOutputMessage(ex);
				// Any exception while reading, for example from damaged data, is logged and turned
				// into false.
				return false;
			}

			return true;
		}

		/// <summary>
		/// Метод, который считывает из документа данные во внешний файл.
		/// </summary>
		public bool BcfPanApi_ReadDataFromDocumentToExternalFile(object documentIdentifier, object dataIdentifier, string externalFileName)
		{
			var result = false;

			// Mirror of BcfPanApi_WriteDataFromExternalFileToDocument: the same checks, with the
			// data copied from the document into the file.
			if (!string.IsNullOrWhiteSpace(externalFileName) &&
				(documentIdentifier is Guid) &&
				(dataIdentifier is string) &&
				(!string.IsNullOrWhiteSpace(dataIdentifier.ToString())))
			{
				var platformDoc = McDocumentsManager.GetDocument(new McObjectId((Guid)documentIdentifier));
				if (platformDoc != null)
				{
					result = platformDoc.ReadDataToExternalFile(externalFileName, dataIdentifier.ToString());
				}
			}

			return result;
		}

		/// <summary>
		/// Возвращает данные о камере.
		/// </summary>
		public bool BcfPanApi_GetCamera(out System.Windows.Media.Media3D.Point3D eye, out System.Windows.Media.Media3D.Point3D target, out System.Windows.Media.Media3D.Vector3D up, out bool isPerspective, out double scaleOrAngle)
		{
			var result = false;

			// The out values are set to defaults first, so on failure the caller gets zero points
			// and vectors, and true is returned only when the view supplied a camera.
			eye = new System.Windows.Media.Media3D.Point3D();
			target = new System.Windows.Media.Media3D.Point3D();
			up = new System.Windows.Media.Media3D.Vector3D();
			isPerspective = false;
			scaleOrAngle = 0D;

			var platformDoc = McDocument.ActiveDocument;
			if (platformDoc != null)
			{
				var platformActiveView = platformDoc.ActiveView;
				Point3d camEye = default(Point3d);
				Point3d camTarget = default(Point3d);
				Vector3d camUp = default(Vector3d);
				if ((platformActiveView != null) &&
					platformActiveView.GetCamera(ref camEye, ref camTarget, ref camUp, ref isPerspective, ref scaleOrAngle))
				{
					// Converts the platform's Point3d and Vector3d into WPF Media3D types; the
					// coordinates are copied unscaled, unlike the PlatformCoefUnits scaling used
					// when applying a viewpoint.
					eye = new System.Windows.Media.Media3D.Point3D(camEye.X, camEye.Y, camEye.Z);
					target = new System.Windows.Media.Media3D.Point3D(camTarget.X, camTarget.Y, camTarget.Z);
					up = new System.Windows.Media.Media3D.Vector3D(camUp.X, camUp.Y, camUp.Z);
					result = true;
				}
			}

			return result;
		}

		/// <summary>
		/// Возвращает имя активного чертежа (листа).
		/// </summary>
		public string BcfPanApi_GetActiveSheetName()
		{
			// Returns an empty string, never null, when there is no active sheet or it has no
			// name.
			var result = string.Empty;

			var activeSheet = McDocumentsManager.GetActiveSheet();
			if ((activeSheet != null) && (activeSheet.Name != null))
				result = activeSheet.Name;

			return result;
		}

		/// <summary>
		/// Событие об изменении в bcf- панели.
		/// </summary>
		public void BcfPanApi_Changed()
		{
			// Runs the empty BcfChanged command. GlobalEvents_CommandEnded then sees it end and
			// returns keyboard focus to the control that last had it.
			McContext.ExecuteCommand("BcfChanged");
		}

		/// <summary>
		/// Обработчик события на сохранение документа с панели.
		/// </summary>
		public void BcfPanApi_InitSaveDocument()
		{
			// The save command runs only when a document is active.
			var platformActiveDocument = McDocument.ActiveDocument;
			if (platformActiveDocument != null)
			{
				McContext.ExecuteCommand("save");
			}
		}

		#endregion

		/// <summary>
		/// Метод, в котором выполняются действия по смене темы оформления панели.
		/// </summary>
		public void BcfPanApi_RunThemeChangedActions(BcfWpfWindow bcfPanelInstance, bool isDark, System.Windows.Media.SolidColorBrush backgroundBrush, System.Windows.Media.SolidColorBrush textBrush, System.Windows.Media.SolidColorBrush inactiveTextBrush)
		{
			// Called only from SetBcfPanelPlatformThemeColors here; the brushes are passed to the
			// panel unchanged.
			if (bcfPanelInstance == null)
				return;

			bcfPanelInstance.BcfPanApi_UpdateThemeColors(isDark, backgroundBrush, textBrush, inactiveTextBrush);
		}

		private void GlobalEvents_ActivateDocument(object sender, DocumentEventArgs e)
		{
			try
			{
				// An exception, for example from a null e.Document, is logged and does not reach
				// the platform.
				BcfPanApi_ActivateDocument(BcfPanelInstance, e.Document.ID.ToGuid());
			}
			catch (Exception ex)
			{
				McContext.DebugOutputMessage(ex);
			}
		}

		private void GlobalEvents_DeactivateDocument(object sender, DocumentEventArgs e)
		{
			try
			{
				BcfPanApi_DeactivateDocument(BcfPanelInstance);
			}
			catch (Exception ex)
			{
				McContext.DebugOutputMessage(ex);
			}
		}

		private void GlobalEvents_CloseDocument(object sender, DocumentEventArgs e)
		{
			try
			{
				// Close actions are forwarded only when the closing document is the active one;
				// closing a document in the background does not notify the BCF panel.
				if ((e != null) && (e.Document != null))
				{
					var closeDocId = e.Document.ID;

					var activeDoc = McDocumentsManager.ActiveDoc;
					if (activeDoc != null)
					{
						var activeDocId = activeDoc.ID;
						if (e.Document.ID == activeDoc.ID)
						{
							BcfPanApi_CloseDocument(BcfPanelInstance, e.Document.ID.ToGuid());
						}
					}
				}
			}
			catch (Exception ex)
			{
				McContext.DebugOutputMessage(ex);
			}
		}

		private void GlobalEvents_SaveDocument(object sender, DocumentEventArgs e)
		{
			try
			{
				// Forwards the platform's autosave flag so the panel can tell automatic saves from
				// user saves.
				BcfPanApi_SaveDocument(BcfPanelInstance, e.Document.ID.ToGuid(), e.IsAutosave);
			}
			catch (Exception ex)
			{
				McContext.DebugOutputMessage(ex);
			}
		}

		private void GlobalEvents_CustomEvent(object sender, CustomEventEventArgs e)
		{
			try
			{
				// Only ThemeChanged is handled; the BCF panel's colors are reapplied from the
				// current platform theme.
				if (e.Event == CustomEventEventArgs.CustomEventEnum.ThemeChanged)
				{
					if (BcfPanelInstance != null)
					{
						SetBcfPanelPlatformThemeColors(BcfPanelInstance);
					}
				}
			}
			catch (Exception ex)
			{
				McContext.DebugOutputMessage(ex);
			}
		}

		private void GlobalEvents_CommandEnded(object sender, StringEventArgs e)
		{
			try
			{
				if (BcfPanelInstance == null)
					return;

				if (e != null)
				{
					// Runs for every finished command; the command-specific reactions are in
					// BcfPanApi_CommandEnded.
					BcfPanApi_CommandEnded(BcfPanelInstance, e.Value);

					// После вызова команды "BcfChanged" Платформа ставит фокус ввода команды
					// в панель командной строки, а это вызывает в панели BCF скачок скролла
					// к месту обновленных данных при создании нового аннотации или записи нового
					// комментария. Поэтому фокусировку ввода при вызове "BcfChanged" принудительно
					// передаем на контрол, на котором находился фокус клавиатуры до вызова "BcfChanged".
					if ((e.Value != null) &&
						(e.Value.ToLower() == "BcfChanged".ToLower()) &&
						(BcfPanelInstance.LastKeyboardFocusedControl != null))
					{
						// BeginInvoke at Loaded priority queues the focus change on the panel's
						// dispatcher, so it happens after the current work, including the platform
						// moving focus to the command line.
						BcfPanelInstance.Dispatcher.BeginInvoke(
							System.Windows.Threading.DispatcherPriority.Loaded,
							new Action(() => System.Windows.Input.Keyboard.Focus(
								element: BcfPanelInstance.LastKeyboardFocusedControl)));
					}
				}
			}
			catch (Exception ex)
			{
				McContext.DebugOutputMessage(ex);
			}
		}

		/// <summary>
		/// Keeps the given eye, target and up direction and changes only the projection, to
		/// perspective at the negated optimal angle, then redraws the view.
		/// </summary>
		private void SetOptimalAnglePerspectiveCamera(NativeView activeView, Point3d eye_mm, Point3d target_mm, Vector3d upDir)
		{
			if (BcfPanelInstance == null)
				return;

			activeView.SetCamera(eye_mm, target_mm, upDir, true, -BcfPanelInstance.PlatformPerspCamOptimalAngle);
			activeView.Update();
		}

		private void ShowPerspectiveCameraAngleChangedWarning()
		{
			if (BcfPanelInstance == null)
				return;

			// The message ends with the angle and a degree sign; with an optimal angle of 60 it
			// would end in "60°".
			McContext.ShowNotification($"\n{Properties.Resources.IDS_PERSPECTIVE_CAMERA_ANGLE_CHANGED} {BcfPanelInstance.PlatformPerspCamOptimalAngle}{'\u00B0'}");
		}

		/// <summary>
		/// Устанавливает параметры темы для панели BCF.
		/// </summary>
		private void SetBcfPanelPlatformThemeColors(BcfWpfWindow bcfPanelInstance)
		{
			if (bcfPanelInstance == null)
				return;

			// IsDark returns a nullable value; null means the theme could not be determined, and
			// the panel colors are left unchanged.
			var result = ThemeProvider.Theme.IsDark();
			if (result == null)
				return;

			BcfPanApi_RunThemeChangedActions(bcfPanelInstance, result.Value, ThemeProvider.Theme.BackgroundBrush, ThemeProvider.Theme.TextBrush, ThemeProvider.Theme.InactiveTextBrush);
		}

		#endregion

		/// <summary>
		/// Установка IFC-файлов.
		/// </summary>
		[CommandMethod("IfcView3D", CommandFlags.UsePickSet)]
		public static void cmd_importIFC()
		{
			// Если IFC-панель не открыта, то преждевременно выходим.
			if (IsPanelInstanceNullOrModal())
				return;

			// The early return for a missing or modal panel comes before this try, so the finally
			// block does not run on that path.
			try
			{
				// Импортим только, если есть ifc-сборка инициализированная
				var access = McDynamicBimAccess.GetAccess();
				if (access == null)
					return;

				// Импортим только, если есть активный документ
				var activeDoc = McDocumentsManager.GetActiveDoc();
				// The import needs both BIM access and an active document; without either it
				// returns quietly, but the finally block still clears the target folder.
				if (activeDoc == null)
					return;

				// Актуализируем связь перетаскиваемого объекта с соответствующим представлением в панели
				IfcPanelInstance.ActualizeActiveDocRepImportFolder();

				// Если результат перетаскивания зафиксирован в панели (заполнены соответствующие списки путей), то импорт не диалогом, а c перенесенными в список путями,
				// а если список путей не заполнен, то юзер выбирает из диалога
				if (IfcPanelInstance.m_importedByDropIfcFolderPaths.Any() || IfcPanelInstance.m_importedByDropIfcFilePaths.Any())
				{
					// Корень и все рекурсивные подпапки добавим в финальный список путей
					foreach (var folderPath in IfcPanelInstance.m_importedByDropIfcFolderPaths)
					{
						// Every .ifc file in the dropped folder and all its subfolders is
						// collected, and the whole folder is imported in one call together with
						// its root path.
						var filePaths = new List<string>();

						// Перечислим файлы с расширением "*.ifc" в папке и во всех ее подпапках
						foreach (string filePath in System.IO.Directory.EnumerateFiles(folderPath, string.Format("*{0}", ".ifc"), System.IO.SearchOption.AllDirectories))
						{
							// Добавляем корневой файл и все файлы из подпапок в финальный список путей к файлам для загрузки в контейнер
							filePaths.Add(filePath);
						}

						IfcPanelInstance.ImportIfc(filePaths, folderPath);
					}

					// Drop lists are cleared after use, so the next IfcView3D command without a
					// new drop falls back to the file dialog.
					IfcPanelInstance.m_importedByDropIfcFolderPaths.Clear();


					// Files dropped on their own are imported in one call with no folder path,
					// after all the dropped folders.
					IfcPanelInstance.ImportIfc(IfcPanelInstance.m_importedByDropIfcFilePaths);
					IfcPanelInstance.m_importedByDropIfcFilePaths.Clear();
				}
				else
				{
					var ofd = new Microsoft.Win32.OpenFileDialog();
					ofd.Title = Properties.Resources.IDS_IFC_IMPORT_DIALOG_TITLE;
					ofd.FileName = string.Empty;
					ofd.DefaultExt = ".ifc";
					ofd.Filter = string.Format("IFC files ({0})|*{0}", ".ifc");
					ofd.Multiselect = true;

					// Cancelling the dialog returns false and nothing is imported; the finally
					// block still runs.
					if (ofd.ShowDialog() == false)
						return;

					IfcPanelInstance.ImportIfc(ofd.FileNames);
				}
			}
			catch (Exception ex)
			{
				McContext.DebugOutputMessage(ex);
			}
			finally
			{
				// Runs on every exit from the try, including early returns and exceptions, so the
				// import target folder set by the panel never carries over to the next import.
				IfcPanelInstance.m_importTargetTviRepFolder = null;
			}
		}


		/// <summary>
		/// Обновление измененных на диске и загруженных в систему ifc моделей.
		/// </summary>
		[CommandMethod("UpdateSelectedChangedIfcModels", CommandFlags.Session | CommandFlags.Redraw | CommandFlags.Interruptible | CommandFlags.Transparent | CommandFlags.Doc)]
		public static void cmd_UpdateSelectedChangedIfcModels()
		{
			// Если IFC-панель не открыта, то преждевременно выходим.
			if (IsPanelInstanceNullOrModal())
				return;

			// The wait cursor is shown only for the duration of the panel's update call.
			Cursor.Current = Cursors.WaitCursor;

			IfcPanelInstance.UpdateSelectedChangedIfcModels();

			Cursor.Current = Cursors.Default;
		}


		/// <summary>
		/// Удаление ifc-моделей из документа.
		/// </summary>
		[CommandMethod("DeleteIfcEntity", CommandFlags.Session | CommandFlags.Redraw | CommandFlags.Interruptible | CommandFlags.Transparent | CommandFlags.Doc)]
		public static void cmd_removeSelectedNodes()
		{
			// Если IFC-панель не открыта, то преждевременно выходим.
			if (IsPanelInstanceNullOrModal())
				return;

			Cursor.Current = Cursors.WaitCursor;

			// The panel decides which nodes are selected; this command only provides the platform
			// command context and the wait cursor.
			IfcPanelInstance.RemoveSelectedNodes();

			Cursor.Current = Cursors.Default;
		}

		/// <summary>
		/// Устанавливает видимость ifc-моделей.
		/// </summary>
		[CommandMethod("SetNodesVisibility", CommandFlags.Session | CommandFlags.Redraw | CommandFlags.Transparent | CommandFlags.Doc)]
		public static void cmd_setNodesVisibility()
		{
			// Если IFC-панель не открыта, то преждевременно выходим.
			if (IsPanelInstanceNullOrModal())
				return;

			var access = McDynamicBimAccess.GetAccess();
			if (access == null)
				return;

			var activeDoc = McDocumentsManager.GetActiveDoc();
			if (activeDoc == null)
				return;

			Cursor.Current = Cursors.WaitCursor;

			// Each entry of the pending dictionary is applied to the active document with one
			// shared visibility value stored on the panel.
			foreach (var pair in IfcPanelInstance.m_changeStateNodeGuidsDict)
			{
				access.SetNodesVisibility(activeDoc.ID, pair.Key, pair.Value,
					IfcPanelInstance.m_changeStateNodeVisibility);
			}

			// The pending changes are cleared and visibility is reset to true, so the next request
			// starts from the default.
			IfcPanelInstance.m_changeStateNodeGuidsDict.Clear();
			IfcPanelInstance.m_changeStateNodeVisibility = true;

			Cursor.Current = Cursors.Default;
		}

		/// <summary>
		/// Применяет видимость ifc-моделей к объектам модели.
		/// </summary>
		[CommandMethod("SetNodesVisibilityShowHideOnlyThis", CommandFlags.Session | CommandFlags.Redraw | CommandFlags.Transparent | CommandFlags.Doc)]
		public static void cmd_setNodesVisibilityShowHideOnlyThis()
		{
			// Если IFC-панель не открыта, то преждевременно выходим.
			if (IsPanelInstanceNullOrModal())
				return;

			Cursor.Current = Cursors.WaitCursor;

			IfcPanelInstance.ShowHideOnlyThis();

			Cursor.Current = Cursors.Default;
		}

		/// <summary>
		/// Применяет BCF-сцену к объектам модели.
		/// </summary>
		[CommandMethod("ApplyBcfSceneToModelObjects", CommandFlags.Session | CommandFlags.Redraw | CommandFlags.Transparent | CommandFlags.Doc)]
		public static void cmd_applyBcfSceneToModelObjects()
		{
			// Если IFC-панель не открыта, то преждевременно выходим.
			if (IsPanelInstanceNullOrModal())
				return;

			Cursor.Current = Cursors.WaitCursor;

			// Uses the viewpoint stored by BcfPanApi_ApplyViewpoint and then clears it, so running
			// the command again without a new viewpoint passes null.
			IfcPanelInstance.ApplyBcfSceneToModelObjects(m_bcfViewpointForApplying);
			m_bcfViewpointForApplying = null;

			Cursor.Current = Cursors.Default;
		}

		/// <summary>
		/// Устанавливает значение IFC-свойства.
		/// </summary>
		[CommandMethod("SetIfcPropertyValue", CommandFlags.Session | CommandFlags.Redraw | CommandFlags.Transparent | CommandFlags.Doc)]
		public static void cmd_setIFCPropertyValue()
		{
			// Если IFC-панель не открыта, то преждевременно выходим.
			if (IsPanelInstanceNullOrModal())
				return;

			// The value is applied only when both the property and its type are set.
			// Convert.ChangeType converts the stored value to that type; for example "12" becomes
			// the integer 12 when the type is int. A failed conversion is logged.
			if ((IfcPanelInstance.m_property != null) && (IfcPanelInstance.m_propType != null))
			{
				try
				{
					IfcPanelInstance.m_property.SetValue(Convert.ChangeType(IfcPanelInstance.m_propValue, IfcPanelInstance.m_propType));
				}
				catch (Exception ex)
				{
					McContext.DebugOutputMessage(ex);
				}
			}

			// The pending property, type and value are cleared whether or not the assignment
			// worked, so a failed request is not retried by the next command.
			IfcPanelInstance.m_property = null;
			IfcPanelInstance.m_propType = null;
			IfcPanelInstance.m_propValue = null;
		}

		/// <summary>
		/// Вызывается перед записью документа (команда DocumentChanged) и выставляет признак того, что текущий документ был изменен панелью CheckIM.
		/// </summary>
		[CommandMethod("DocumentChanged",
			CommandFlags.NoActionRecording |
			CommandFlags.NoBlockEditor |
			CommandFlags.NoHistory |
			CommandFlags.NoInternalOverkill |
			CommandFlags.NoMultiple |
			CommandFlags.NoPaperSpace |
			CommandFlags.NoPreviewGeneration |
			CommandFlags.NoPrefix)]
		public static void cmd_documentChanged()
		{
		}

		/// <summary>
		/// Вызывается перед записью документа (команда BcfChanged) и производит фиксацию изменений в BCF-панели при изменении.
		/// </summary>
		[CommandMethod("BcfChanged",
			CommandFlags.NoActionRecording |
			CommandFlags.NoBlockEditor |
			CommandFlags.NoHistory |
			CommandFlags.NoInternalOverkill |
			CommandFlags.NoMultiple |
			CommandFlags.NoPaperSpace |
			CommandFlags.NoPreviewGeneration |
			CommandFlags.NoPrefix)]
		public static void cmd_bcfChanged()
		{
		}
	}

	#endregion
}
