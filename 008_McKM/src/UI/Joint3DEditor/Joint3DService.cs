/*
 * Runs joint-editing actions on a 3D joint inside one host command and one undo point. A public
 * action called while InOperation is false goes through StartOperation, which stores the action's
 * delegate, arguments and operation kind in static fields, clears ResultIds, raises OperationBegin
 * and executes the command named CommandName. cmd_Joint3DService then sets InOperation and invokes
 * the stored delegate, so the same method skips its start branch and does the real work. It keeps
 * or undoes the undo point by the returned bool. When the host reports the end of that command,
 * OperationEnd is raised with the operation and its success flag.
 */
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.DatabaseServices;
using Pelvira.Wpf.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;

namespace McKM.UI.Joint3DEditor
{
    /// <summary>
    /// Класс используется для выполнения MultiCAD команд в рамках операций 
    /// с 3D-узлом в редакторе узла.
    /// </summary>
    static class Joint3DService
    {
        /// <summary>
        /// Compared without regard to case against the name in the command-ended event, so the end
        /// handler in ExecuteCommand reacts only to this command.
        /// </summary>
        public const string CommandName = "serviceJoint3d";

        /// <summary>
        /// Object ids produced by the latest operation. StartOperation clears the list and the
        /// insert and add workers fill it, so it holds only the most recent results.
        /// </summary>
        public static readonly List<McObjectId> ResultIds = new List<McObjectId>();

        /// <summary>
        /// True only while cmd_Joint3DService runs the stored delegate. The public methods branch
        /// on it to either start the command or do the work directly.
        /// </summary>
        private static bool InOperation;

        /// <summary>
        /// Kind of the pending or running operation. Both events report it, and InsertProfile,
        /// AddPlate and AddAngle read it to choose which insert command to call.
        /// </summary>
        private static Joint3DServiceOperation Operation;

        /// <summary>
        /// The delegate must return bool because cmd_Joint3DService casts its DynamicInvoke result.
        /// It and FunctionArgs are set by StartOperation and cleared after each command run.
        /// </summary>
        private static Delegate Function;

        private static object[] FunctionArgs;

        /// <summary>
        /// Written by cmd_Joint3DService and reported by RaiseOperationEnd.
        /// </summary>
        private static bool LastOperationSucceeded;

        public static void cmd_Joint3DService()
        {
            // Reset first, so a failed license check or a missing delegate ends as a failure and
            // the undo point is rolled back.
            LastOperationSucceeded = false;

            if (!KmMain.IsKmLicensed(true))
            {
                return;
            }

            // Set before invoking so the delegate, usually the same public method that started the
            // operation, takes its working branch instead of starting another command.
            InOperation = true;

            // Every change the delegate makes falls into this undo point. A false result or an
            // exception rolls all of it back at once, including steps that had already succeeded,
            // such as a cutting tool attached before its edit failed.
            McUndoPoint undoPoint = new McUndoPoint();
            undoPoint.Start();
            if (Function is not null)
            {
                try
                {
                    // DynamicInvoke spreads FunctionArgs over the delegate's parameters. A
                    // non-bool return or an argument mismatch throws inside the try and is
                    // reported as failure.
                    LastOperationSucceeded = (bool)Function.DynamicInvoke(FunctionArgs);
                }
                catch (Exception ex)
                {
                    McContext.DebugOutputMessage(ex);
                    LastOperationSucceeded = false;
                }
            }
            // Cleared so a later run of the command without a new StartOperation invokes nothing
            // and ends as a failure.
            Function = null;
            FunctionArgs = null;

            // Stop keeps the recorded changes; Undo discards them.
            if (LastOperationSucceeded)
                undoPoint.Stop();
            else
                undoPoint.Undo();

            InOperation = false;
        }

        /// <summary>
        /// Инициирует запуск операции выполнения MultiCad-команды.
        /// </summary>
        /// <param name="operation">Выполняемая операция.</param>
        /// <param name="function">Функция, выполняемая в рамках команды.</param>
        /// <param name="args">Аргументы функции.</param>
        /// <returns><c>true</c> - запуск команды выполнен, иначе - <c>false</c>.</returns>
        private static bool StartOperation(Joint3DServiceOperation operation, Delegate function, params object[] args)
        {
            // A null delegate is refused before any shared state is touched, so the pending
            // Function, arguments and ResultIds stay as they were.
            if (function is null)
            {
                return false;
            }

            // These statics are the only channel to cmd_Joint3DService. A second StartOperation
            // before the command runs would replace the pending delegate and arguments.
            Function = function;
            FunctionArgs = args;
            Operation = operation;

            ResultIds.Clear();

            // The true result only means the command was launched. Whether the work succeeded is
            // reported through OperationEnd.
            ExecuteCommand(CommandName);
            return true;
        }

        /// <summary>
        /// Запускает команду без упаковки в undo-точку. Может быть вложенным вызовом.
        /// </summary>
        private static void ExecuteCommand(string commandName)
        {
            /* Подписываемся на событие завершения команд MultiCAD, чтобы отследить
             * завершение операции.
             */
            EventHandler<StringEventArgs> cmdEndEventHandler = null;
            // The handler is declared as null first so the lambda can refer to itself and
            // unsubscribe after the first matching command end. The ends of other commands are
            // ignored and leave it subscribed.
            cmdEndEventHandler = (s, e) =>
            {
                if (string.Compare(e.Value, commandName, true) == 0)
                {
                    RaiseOperationEnd();
                    GlobalEvents.CommandEnded -= cmdEndEventHandler;
                }
            };

            // Subscribed before the command is executed, so its end is not missed even if the host
            // finishes the command within the ExecuteCommand call.
            GlobalEvents.CommandEnded += cmdEndEventHandler;
            // OperationBegin fires before the command runs, carrying the Operation already stored
            // by StartOperation.
            RaiseOperationBegin();
            McContext.ExecuteCommand(commandName);
        }

        #region Отслеживание завершения команды

        public static event Action<Joint3DServiceOperation> OperationBegin;

        private static void RaiseOperationBegin()
        {
            Action<Joint3DServiceOperation> operationBegin = OperationBegin;
            operationBegin?.Invoke(Operation);
        }

        public static event Action<Joint3DServiceOperation, bool> OperationEnd;

        private static void RaiseOperationEnd()
        {
            Action<Joint3DServiceOperation, bool> operationEnd = OperationEnd;
            // Passes the success flag left by cmd_Joint3DService for this command run.
            operationEnd?.Invoke(Operation, LastOperationSucceeded);
        }

        #endregion

        public static bool CopyComponent(McObjectId jointId, McObjectId componentObjectId)
        {
            if (jointId.IsNull)
                return false;

            if (componentObjectId.IsNull)
                return false;

            // Outside an operation, this call only launches the command with itself as the
            // delegate and returns whether launching worked. The second call, made from
            // cmd_Joint3DService, reaches the code below.
            if (!InOperation)
            {
                return StartOperation(Joint3DServiceOperation.CopyComponent, CopyComponent, jointId, componentObjectId);
            }

            // If the id does not resolve to a KmJoint3dInstance, the false result makes
            // cmd_Joint3DService undo the point.
            var joint = jointId.GetObjectOfType<KmJoint3dInstance>();
            if (joint == null)
                return false;

            return joint.CopyObjectComponent(componentObjectId);
        }

        /// <summary>
        /// Same two-stage pattern as CopyComponent, calling RemoveObjectComponent in the working
        /// branch.
        /// </summary>
        public static bool RemoveComponent(McObjectId jointId, McObjectId componentObjectId)
        {
            if (jointId.IsNull)
                return false;

            if (componentObjectId.IsNull)
                return false;

            if (!InOperation)
            {
                return StartOperation(Joint3DServiceOperation.RemoveComponent, RemoveComponent, jointId, componentObjectId);
            }

            var joint = jointId.GetObjectOfType<KmJoint3dInstance>();
            if (joint == null)
                return false;

            return joint.RemoveObjectComponent(componentObjectId);
        }

        /// <summary>
        /// Worker for InsertColumn and InsertBeam. It has no InOperation check because it is
        /// reached only as the delegate stored by StartOperation.
        /// </summary>
        private static bool InsertProfile(McObjectId jointId)
        {
            if (jointId.IsNull)
                return false;

            var joint = jointId.GetObjectOfType<KmJoint3dInstance>();
            if (joint == null)
                return false;

            // The joint id is pushed before the insert command and popped right after it, so the
            // pair must stay balanced around the single call between them.
            KmJoint3dInstance.PushJointIdInEdit(jointId);

            // Operation selects the command: InsertColumn or InsertBeam. Any other kind yields
            // null and the method returns false.
            var operationResult = Operation == Joint3DServiceOperation.InsertColumn
                ? KMCommands.InsertColumn()
                : Operation == Joint3DServiceOperation.InsertBeam
                    ? KMCommands.InsertBeam()
                    : null;

            KmJoint3dInstance.PopJointIdInEdit();

            if (operationResult == null)
                return false;

            // An empty result also counts as failure, so the undo point is rolled back.
            if (operationResult.Count == 0)
                return false;

            // The inserted ids become ResultIds for listeners of OperationEnd.
            ResultIds.AddRange(operationResult);
            return true;
        }

        /// <summary>
        /// Unlike the methods that check InOperation, this one always starts a command;
        /// InsertProfile does the work inside it.
        /// </summary>
        public static bool InsertColumn(McObjectId jointId)
        {
            return StartOperation(Joint3DServiceOperation.InsertColumn, InsertProfile, jointId);
        }

        public static bool InsertBeam(McObjectId jointId)
        {
            return StartOperation(Joint3DServiceOperation.InsertBeam, InsertProfile, jointId);
        }

        public static bool AddObjects(McObjectId jointId)
        {
            if (jointId.IsNull)
                return false;

            if (!InOperation)
            {
                return StartOperation(Joint3DServiceOperation.AddObjects, AddObjects, jointId);
            }

            // The user picks objects in 3D, and the filter accepts only ids of KmObjectInstance or
            // KmPlateInstance type. Selection happens before the joint is looked up, so a missing
            // joint still prompts first.
            var userInputObjectsId = new InputJig
            {
                For3d = true,
                SelectionAddFilter = (s, e) =>
                {
                    McObjectId oid = e.ObjectId;
                    e.Result =
                        oid.IdentifiesObjectOfTypeID(KmObjectInstance.TypeID) ||
                        oid.IdentifiesObjectOfTypeID(KmPlateInstance.TypeID);
                },
            }.SelectObjects(Resources.SelectProfiles_Prompt);

            var joint = jointId.GetObjectOfType<KmJoint3dInstance>();
            if (joint == null)
                return false;

            // Only objects the joint accepts through IncludeObject go to ResultIds. The method
            // returns true even when nothing was selected or nothing was accepted.
            foreach (var userInputObjectId in userInputObjectsId)
            {
                if (joint.IncludeObject(userInputObjectId))
                    ResultIds.Add(userInputObjectId);
            }
            return true;
        }

        private static bool AddCutting(Km3dCuttingTool cutting, McObjectId jointId, McObjectId objectToCutId)
        {
            KmJoint3dInstance joint;
            // Only a KmObjectInstance target can take the cutting tool; any other id type returns
            // false before the joint is touched.
            if (objectToCutId.IdentifiesObjectOfTypeID(KmObjectInstance.TypeID))
            {
                var objectToCut = objectToCutId.GetObjectOfType<KmObjectInstance>();
                if (objectToCut == null || !objectToCut.CuttingService.AddCuttingTool(cutting, true))
                    return false;
            }
            else
                return false;

            joint = jointId.GetObjectOfType<KmJoint3dInstance>();
            if (joint == null)
                return false;

            // If the joint does not include the tool, it stays attached to the object and its id
            // is left out of ResultIds, but the result is still true.
            if (joint.IncludeCutting(cutting))
                ResultIds.Add(cutting.ID);
            return true;
        }

        public static bool AddCuttingByAngle(McObjectId jointId, McObjectId objectId)
        {
            if (jointId.IsNull)
                return false;

            if (objectId.IsNull)
                return false;

            if (!InOperation)
            {
                return StartOperation(Joint3DServiceOperation.AddCuttingByAngle, AddCuttingByAngle, jointId, objectId);
            }

            // Same steps as AddCuttingByPlane: a planar tool is attached to the object first and
            // then edited with Edit_Plane. Only the Operation kind reported to listeners differs.
            Km3dCuttingByPlane planar = new Km3dCuttingByPlane();
            if (!AddCutting(planar, jointId, objectId))
                return false;

            // A failed edit returns false, so cmd_Joint3DService undoes the tool attached just
            // above.
            if (!planar.Edit_Plane())
                return false;

            return true;
        }

        public static bool AddCuttingByObject(McObjectId jointId, McObjectId objectId)
        {
            if (jointId.IsNull)
                return false;

            if (objectId.IsNull)
                return false;

            if (!InOperation)
            {
                return StartOperation(Joint3DServiceOperation.AddCuttingByObject, AddCuttingByObject, jointId, objectId);
            }

            // After attaching the planar tool, this path sets it up with Edit_Object instead of
            // Edit_Plane.
            Km3dCuttingByPlane planar = new Km3dCuttingByPlane();
            if (!AddCutting(planar, jointId, objectId))
                return false;

            if (!planar.Edit_Object())
                return false;

            return true;
        }

        public static bool AddCuttingByPart(McObjectId jointId, McObjectId objectId)
        {
            if (jointId.IsNull)
                return false;

            if (objectId.IsNull)
                return false;

            if (!InOperation)
            {
                return StartOperation(Joint3DServiceOperation.AddCuttingByPart, AddCuttingByPart, jointId, objectId);
            }

            // The tool here is a Km3dCuttingByPart, set up through its own Edit after it is
            // attached.
            Km3dCuttingByPart planar = new Km3dCuttingByPart();
            if (!AddCutting(planar, jointId, objectId))
                return false;

            if (!planar.Edit())
                return false;

            return true;
        }

        public static bool AddCuttingByPlane(McObjectId jointId, McObjectId objectId)
        {
            if (jointId.IsNull)
                return false;

            if (objectId.IsNull)
                return false;

            if (!InOperation)
            {
                return StartOperation(Joint3DServiceOperation.AddCuttingByPlane, AddCuttingByPlane, jointId, objectId);
            }

            Km3dCuttingByPlane planar = new Km3dCuttingByPlane();
            if (!AddCutting(planar, jointId, objectId))
                return false;

            if (!planar.Edit_Plane())
                return false;

            return true;
        }

        public static bool AddCuttingByPoints(McObjectId jointId, McObjectId objectId)
        {
            if (jointId.IsNull)
                return false;

            if (objectId.IsNull)
                return false;

            if (!InOperation)
            {
                return StartOperation(Joint3DServiceOperation.AddCuttingByPoints, AddCuttingByPoints, jointId, objectId);
            }

            // The plane is set up by Edit_PlaneByPoints after the tool is attached.
            Km3dCuttingByPlane planar = new Km3dCuttingByPlane();
            if (!AddCutting(planar, jointId, objectId))
                return false;

            if (!planar.Edit_PlaneByPoints())
                return false;

            return true;
        }

        public static bool AddCuttingBySketch(McObjectId jointId, McObjectId objectId)
        {
            if (jointId.IsNull)
                return false;

            if (objectId.IsNull)
                return false;

            if (!InOperation)
            {
                return StartOperation(Joint3DServiceOperation.AddCuttingBySketch, AddCuttingBySketch, jointId, objectId);
            }

            // A Km3dCuttingBySketch tool, set up through Edit after it is attached.
            Km3dCuttingBySketch planar = new Km3dCuttingBySketch();
            if (!AddCutting(planar, jointId, objectId))
                return false;

            if (!planar.Edit())
                return false;

            return true;
        }

        private static bool AddPlate(McObjectId jointId)
        {
            if (jointId.IsNull)
                return false;

            var joint = jointId.GetObjectOfType<KmJoint3dInstance>();
            if (joint == null)
                return false;

            KmJoint3dInstance.PushJointIdInEdit(jointId);

            // Operation picks one of four plate insert commands: end, rib, cover or connection.
            // Any other kind yields null and false.
            var operationResult = Operation == Joint3DServiceOperation.AddEndPlate
                ? KMCommands.Plate3D_Insert.InsertEndPlate3d()
                : Operation == Joint3DServiceOperation.AddRibPlate
                    ? KMCommands.Plate3D_Insert.InsertRibPlate3d()
                    : Operation == Joint3DServiceOperation.AddCoverPlate
                        ? KMCommands.Plate3D_Insert.InsertCoverPlate3d()
                        : Operation == Joint3DServiceOperation.AddConnectionPlate
                            ? KMCommands.Plate3D_Insert.InsertConnectionPlate3d()
                            : null;

            KmJoint3dInstance.PopJointIdInEdit();

            if (operationResult == null)
                return false;

            if (operationResult.Count == 0)
                return false;

            ResultIds.AddRange(operationResult);
            return true;
        }

        /// <summary>
        /// The four plate methods differ only in the Operation kind that AddPlate reads.
        /// </summary>
        public static bool AddEndPlate(McObjectId jointId)
        {
            return StartOperation(Joint3DServiceOperation.AddEndPlate, AddPlate, jointId);
        }

        public static bool AddCoverPlate(McObjectId jointId)
        {
            return StartOperation(Joint3DServiceOperation.AddCoverPlate, AddPlate, jointId);
        }

        public static bool AddRibPlate(McObjectId jointId)
        {
            return StartOperation(Joint3DServiceOperation.AddRibPlate, AddPlate, jointId);
        }

        public static bool AddConnectionPlate(McObjectId jointId)
        {
            return StartOperation(Joint3DServiceOperation.AddConnectionPlate, AddPlate, jointId);
        }

        private static bool AddAngle(McObjectId jointId)
        {
            if (jointId.IsNull)
                return false;

            var joint = jointId.GetObjectOfType<KmJoint3dInstance>();
            if (joint == null)
                return false;

            KmJoint3dInstance.PushJointIdInEdit(jointId);

            // End or side angle, chosen by Operation; any other kind yields null and false.
            var operationResult = Operation == Joint3DServiceOperation.AddEndAngle
                ? KMCommands.InsertEndAngle3d()
                : Operation == Joint3DServiceOperation.AddSideAngle
                    ? KMCommands.InsertSideAngle3d()
                    : null;

            KmJoint3dInstance.PopJointIdInEdit();

            if (operationResult == null)
                return false;

            if (operationResult.Count == 0)
                return false;

            ResultIds.AddRange(operationResult);
            return true;
        }

        public static bool AddEndAngle(McObjectId jointId)
        {
            return StartOperation(Joint3DServiceOperation.AddEndAngle, AddAngle, jointId);
        }

        public static bool AddSideAngle(McObjectId jointId)
        {
            return StartOperation(Joint3DServiceOperation.AddSideAngle, AddAngle, jointId);
        }

        public static bool SetComponentQualifier(McObjectId jointId, string componentQualifier, string newQualifier)
        {
            if (jointId.IsNull)
                return false;

            // Both qualifiers must be non-empty. The rename itself is done by the joint's
            // SetComponentQualifier.
            if (string.IsNullOrEmpty(componentQualifier))
                return false;

            if (string.IsNullOrEmpty(newQualifier))
                return false;

            if (!InOperation)
            {
                return StartOperation(Joint3DServiceOperation.SetComponentQualifier, SetComponentQualifier, jointId, componentQualifier, newQualifier);
            }

            KmJoint3dInstance joint = jointId.GetObjectOfType<KmJoint3dInstance>();
            if (joint == null)
                return false;

            return joint.SetComponentQualifier(componentQualifier, newQualifier);
        }

        public static bool ApplyScript(McObjectId jointId, McObjectId componentId, string propertyName, string script)
        {
            if (jointId.IsNull)
                return false;

            // Only jointId is checked before launching; componentId, propertyName and script may
            // be null or empty.
            if (!InOperation)
            {
                return StartOperation(Joint3DServiceOperation.ApplyScript, ApplyScript, jointId, componentId, propertyName, script);
            }

            KmJoint3dInstance joint = jointId.GetObjectOfType<KmJoint3dInstance>();
            if (joint == null)
                return false;

            // A null componentId targets the joint's own Script and ignores propertyName.
            // Otherwise the script goes to that component's property and the joint's result is
            // returned.
            if (componentId.IsNull)
            {
                joint.Script = script;
            }
            else
            {
                return joint.SetScript(componentId, propertyName, script);
            }

            return true;
        }

        public static bool AddParameter(McObjectId jointId, string parameterName, object parameterValue)
        {
            if (jointId.IsNull)
                return false;

            // Only the name is checked; parameterValue may be null.
            if (string.IsNullOrEmpty(parameterName))
                return false;

            if (!InOperation)
            {
                return StartOperation(Joint3DServiceOperation.AddParameter, AddParameter, jointId, parameterName, parameterValue);
            }

            var joint = jointId.GetObjectOfType<KmJoint3dInstance>();
            if (joint == null)
                return false;

            return joint.Parameters.Add(parameterName, parameterValue);
        }

        public static bool RemoveParameter(McObjectId jointId, string parameterName)
        {
            if (jointId.IsNull)
                return false;

            if (string.IsNullOrEmpty(parameterName))
                return false;

            if (!InOperation)
            {
                return StartOperation(Joint3DServiceOperation.RemoveParameter, RemoveParameter, jointId, parameterName);
            }

            var joint = jointId.GetObjectOfType<KmJoint3dInstance>();
            if (joint == null)
                return false;

            return joint.Parameters.Remove(parameterName);
        }

        public static bool RemoveParameters(McObjectId jointId, IEnumerable<string> parameterNames)
        {
            if (jointId.IsNull)
                return false;

            // Count() walks the sequence here, and the same sequence is stored in FunctionArgs and
            // walked again by the loop below.
            if (parameterNames == null || parameterNames.Count() == 0)
                return false;

            if (!InOperation)
            {
                // Listeners see this under the RemoveParameter kind, the same as for removing a
                // single parameter.
                return StartOperation(Joint3DServiceOperation.RemoveParameter, RemoveParameters, jointId, parameterNames);
            }

            var joint = jointId.GetObjectOfType<KmJoint3dInstance>();
            if (joint == null)
                return false;

            bool result = false;
            // Every name is tried, and the result is true if at least one was removed. For names a
            // and b where only b exists, false | true gives true.
            foreach (var parameter in parameterNames)
                result |= joint.Parameters.Remove(parameter);

            return result;
        }

        public static bool SetParameterName(McObjectId jointId, string currentParameterName, string newParameterName)
        {
            if (jointId.IsNull)
                return false;

            if (string.IsNullOrEmpty(currentParameterName))
                return false;

            if (string.IsNullOrEmpty(newParameterName))
                return false;

            if (!InOperation)
            {
                return StartOperation(Joint3DServiceOperation.SetParameterName, SetParameterName, jointId, currentParameterName, newParameterName);
            }

            var joint = jointId.GetObjectOfType<KmJoint3dInstance>();
            if (joint == null)
                return false;

            KmJoint3dParameterCollectionItem entry;
            // The entry is renamed in place; an unknown current name returns false.
            if (joint.Parameters.TryGetEntry(currentParameterName, out entry))
            {
                entry.ParameterName = newParameterName;
                return true;
            }

            return false;
        }

        public static bool SetParameterValue(McObjectId jointId, string parameterName, object value)
        {
            if (jointId.IsNull)
                return false;

            if (string.IsNullOrEmpty(parameterName))
                return false;

            if (!InOperation)
            {
                return StartOperation(Joint3DServiceOperation.SetParameterValue, SetParameterValue, jointId, parameterName, value);
            }

            var joint = jointId.GetObjectOfType<KmJoint3dInstance>();
            if (joint == null)
                return false;

            KmJoint3dParameterCollectionItem entry;
            // The value is set on the found entry. It may be null, and an unknown name returns
            // false.
            if (joint.Parameters.TryGetEntry(parameterName, out entry))
            {
                entry.ParameterValue = value;
                return true;
            }

            return false;
        }

        public static bool SetPropertyValue(object jointComponentOrObjectId, string propertyName, object value)
        {
            // The target arrives as object so it can be either a joint component or a McObjectId.
            // Null or any other type returns false.
            if (
                !(jointComponentOrObjectId is IKmJoint3dComponent) &&
                !(jointComponentOrObjectId is McObjectId)
                )
                return false;

            if (jointComponentOrObjectId is McObjectId && ((McObjectId)jointComponentOrObjectId).IsNull)
                return false;

            if (string.IsNullOrEmpty(propertyName))
                return false;

            if (!InOperation)
            {
                return StartOperation(Joint3DServiceOperation.SetPropertyValue, SetPropertyValue, jointComponentOrObjectId, propertyName, value);
            }

            McObjectId ownerObjectId = McObjectId.Null;
            McEntity ownerObject;

            // A component first gets the chance to set the property itself. Only if it refuses is
            // the property looked up on its owning entity.
            if (jointComponentOrObjectId is IKmJoint3dComponent)
            {
                IKmJoint3dComponent component = (IKmJoint3dComponent)jointComponentOrObjectId;
                if (component.SetPropertyValue(propertyName, value))
                    return true;

                // For an integrated cutting, the fallback uses the parent component's object id
                // instead of the cutting's own.
                if (component.ComponentClass == KmJoint3dComponentClass.IntegratedCutting)
                {
                    component = component.Parent;
                }

                ownerObjectId = component.ObjectId;
            }
            else
            {
                ownerObjectId = (McObjectId)jointComponentOrObjectId;
            }

            // The fallback sets a dynamic property on the entity. If the entity is missing, has no
            // dynamic properties or lacks that name, the result is false.
            ownerObject = ownerObjectId.GetObjectOfType<McEntity>();
            if (ownerObject is IMcDynamicProperties)
            {
                McDynamicProperty p = ((IMcDynamicProperties)ownerObject).GetProperty(propertyName);
                if (p != null)
                    return p.SetValue(value);
            }

            return false;
        }

        public static bool ApplyTemplate(McObjectId jointId, KmJoint3dTemplate template)
        {
            if (jointId.IsNull)
                return false;

            if (template == null)
                return false;

            if (!InOperation)
            {
                return StartOperation(Joint3DServiceOperation.ApplyTemplate, ApplyTemplate, jointId, template);
            }

            var joint = jointId.GetObjectOfType<KmJoint3dInstance>();
            if (joint == null)
                return false;

            // The joint's ApplyTemplate result decides whether the undo point is kept.
            return joint.ApplyTemplate(template, false);
        }

        public static bool MakeTemplate(McObjectId jointId)
        {
            if (jointId.IsNull)
                return false;

            if (!InOperation)
            {
                return StartOperation(Joint3DServiceOperation.MakeTemplate, MakeTemplate, jointId);
            }

            var joint = jointId.GetObjectOfType<KmJoint3dInstance>();
            if (joint == null)
                return false;

            var template = joint.MakeTemplate();
            if (template == null)
                return false;

            // The connection is disposed on every return below, including a cancelled name prompt.
            using (var connection = new Pelvira.DataServices.Connection())
            {
                // A template without a name asks the user for one; cancelling the dialog returns
                // false.
                if (String.IsNullOrEmpty(template.Name))
                {
                    string name = null;
                    if (!Pelvira.Wpf.Dialogs.McInputValueDialog.GetStringValue("Имя шаблона", ref name))
                        return false;

                    template.Name = name;
                }

                var folder = KmJoint3dTemplate.GetTemplatesDefaultFolder(connection);
                if (folder == null)
                    return false;

                // An existing element with the template's name in the default folder is reused,
                // otherwise one is created. The template is then written into it, and that result
                // is returned.
                var element = folder.GetElement(template.Name);
                if (element == null)
                    element = folder.CreateElement(template.Name);

                return template.ToDBElement(element);
            }
        }

        public static bool CopyJoint(McObjectId jointId)
        {
            if (jointId.IsNull)
                return false;

            if (!InOperation)
            {
                return StartOperation(Joint3DServiceOperation.CopyJoint, CopyJoint, jointId);
            }

            var joint = jointId.GetObjectOfType<KmJoint3dInstance>();
            if (joint == null)
                return false;

            // The outcome of Copy is not checked, so any joint that is found counts as success.
            joint.Copy(null);
            return true;
        }
    }
}
