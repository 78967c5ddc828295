/*
 * Places an annotation against an area host in one step. The constructor rejects null arguments, a
 * host whose entity is not an IAreaObject and a mark that cannot be cast to McAnnotation, so Solve
 * can cast without further checks. IsValid is always false and IsEnd always true, with weight 101.
 */
using Renlelia.PlacingService.Wrappers;
using Pelvira.DatabaseServices;
using Pelvira.DataServices;
using Pelvira.Symbols;
using System;
using System.Linq;

namespace Renlelia.PlacingService.Joints
{
    public partial class AreaAnnotationPlace : IJoint
    {
        McDbEntity m_host;
        AnnotationWrapper m_mark;
        public AreaAnnotationPlace(AnnotationWrapper mark, PObject host)
        {
            if (host == null || mark == null)
                throw new ArgumentNullException();
            m_host = host.Avatar;
            if ((m_host.Entity as IAreaObject) == null)
                throw new ArgumentOutOfRangeException("host", "Host must implement IAreaObject.");
            m_mark = mark;
            if (m_mark.Avatar.Cast<McAnnotation>() == null)
                throw new ArgumentOutOfRangeException("mark", "Mark avatar must implement McAnnotation.");
        }
        public int Weight
        {
            get { return 101; }
        }

        public bool IsValid
        {
            get { return false; }
        }

        public bool IsHasSolution
        {
            get { return true; }
        }

        public bool IsEnd
        {
            get { return true; }
        }

        public void Solve(double power)
        {
            var fd = GetHostCenterPoint();
            // Only the center's Z is set to 0; the snap point is passed to Place as it is
            // returned.
            fd.Z = 0;
            m_mark.Avatar.Cast<McAnnotation>().Place(GetHostMarkSnapPoint(), m_host.ID, fd);
            m_mark.update();
        }
    }
}
