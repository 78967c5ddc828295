/*
 * Registers the library's start and end hooks and handles editing of rooms and annotations with a
 * dialog. Initialize sets the resource culture and subscribes RoomsEdit to the global edit event.
 * RoomsEdit maps the edited objects to their original rooms and opens RoomForm inside an undo
 * point. It rolls the changes back on cancel and marks the event handled. MemoryForRegistrTable
 * keeps static RegisterForm choices, set to their none values on first use.
 */
using System;
using System.Collections.Generic;

using Pelvira;
using Pelvira.Runtime;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Symbols;
using Pelvira.Architecture;

using Pelvira.AplicationServices;

using Pelvira.Text.Embedding;
using System.Windows.Forms;


namespace Renlelia
{
    public class Initializer : IExtensionApplication
    {
        //Инициализация библиотеки
        public void Initialize()
        {
            Properties.Resources.Culture = McContext.GetCulture();

            //событие - если обрабатывается Комнтата
            GlobalEvents.EditObjects += new EventHandler<EditObjectsArgs>(RoomsEdit);
        }

        public void Terminate()
        {
            RoomForm.RoomUninit();
        }

        private void RoomsEdit(Object sender, EditObjectsArgs arg )
        {
            // An edit already marked complete by another handler is left alone.
            if (arg.EditComplete == true)
                return;

            // Ищем помещения и аннотации, чтобы нареканить исходные
            List<McObjectId> objs = arg.GetObjectsByType(McRoom.TypeID);
            // Rooms and annotations are collected together. RegisterForm.GetOriginalRooms turns
            // them into the list the form edits, and an empty result shows no dialog.
            objs.AddRange(arg.GetObjectsByType(McAnnotation.TypeID));
            if (objs.Count > 0)
            {
                // нареканим как надо
                objs = RegisterForm.GetOriginalRooms(objs);

                if (objs.Count > 0)
                {
                    // The undo point starts before the dialog opens, so every change the form
                    // makes can be rolled back as one step on cancel.
                    McUndoPoint undo = new McUndoPoint();
                    undo.Start();
                    using (RoomForm frm = new RoomForm())
                    {
                        // задали параметры для формы
                        frm.SetParameter("isEdit", null);
                        frm.SetUndoPoint(undo);
                        frm.SetObjects(objs);
                        // Any result other than OK, including closing the window, undoes the
                        // changes.
                        DialogResult val = frm.ShowDialogEx(McContext.MainWindow());

                        // Откат внешней транзакции, если Cancel
                        if (val != DialogResult.OK)
                            undo.Undo();
                        else
                            foreach( McObjectId id in objs)
                            {
                                // Ids whose object is not a room give null and are skipped by the
                                // null check.
                                McRoom room = id.GetObject().Cast<McRoom>();
                                if (room != null)
                                    room.VerificationIncludedMarkers();
                            }

                        // Аргумент - завершено
                        arg.EditComplete = true;
                    }
                }
            }
        }

        // Ввод подавителя
        [CommandMethod("showtechFilter", CommandFlags.Special)]
        public static void test()
        {
            using (McsDBFilterCtl filter = new McsDBFilterCtl())
            {
            }
        }
    }

    public static class MemoryForRegistrTable
    {
        public static RegisterForm.ChoiceByFloor byFloor;
        public static RegisterForm.ChoiceByGroup byGroup;
        public static RegisterForm.ChoiceByNumbers byNumbers;
        public static bool byApprrtment;

        /// <summary>
        /// Runs once, before the first access to any of the fields.
        /// </summary>
        static MemoryForRegistrTable()
        {
            byFloor = RegisterForm.ChoiceByFloor.none_floor;
            byGroup = RegisterForm.ChoiceByGroup.none_group;
            byNumbers = RegisterForm.ChoiceByNumbers.none_number;
            McParamManager.SetParam(1, 19630);
        }
    }
}
