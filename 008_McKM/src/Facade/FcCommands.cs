/*
 * Holds command handlers for facade objects; each checks the license first and returns silently
 * when it is missing. The region command creates an FcRegion, runs its interactive placement and
 * commits it inside an undo point that is rolled back when placement fails.
 */
using Pelvira;
using Pelvira.DatabaseServices;
using System;


namespace McKM.Facade
{
    internal class FcCommands
    {
        public static void cmd_cmCreateFcRegion()
        {
            if (!KmMain.IsKmLicensed(true))
                return;
            using (McUndoPoint up = new McUndoPoint())
            {
                try
                {
                    up.Start(); // ставим точку отката

                    McEntity ent_new;

                    FcRegion fcRegion = new();
                    ent_new = fcRegion;

                    // Any result other than s_Ok, a cancelled or empty selection included, becomes
                    // an exception so the catch undoes everything done since Start.
                    if (ent_new.PlaceObject(McEntity.PlaceFlags.None) != hresult.s_Ok)
                        throw new Exception();

                    ent_new.DbEntity.Update();
                }
                catch
                {
                    up.Undo();  // при неудачной вставке, откатываемся на предыдущую точку отката
                }

                up.Stop();
            }
            return;
        }
        public static void cmd_cmCreateFcGrid()
        {
            if (!KmMain.IsKmLicensed(true))
                return;
        }
    }
}
