/*
 * Parent menu item for the specification commands, whose submenu depends on the project type given
 * to the constructor. Unk gets all seven children and KM gets the three KM commands. RF and AC get
 * the same four RF commands, and any other type leaves the list empty.
 */
using System.Collections.Generic;
using Pelvira.Wpf.ViewModels.Commands;
using McKM.Resources;

namespace McKM.UI
{
   public class CommandSpecifications : CommandItem
   {
      private List<ICommandItem> m_children = new List<ICommandItem>();
            
      public CommandSpecifications(KmProject.PrjType prjType)
         : base(Strings.Specifications, (int)Pelvira.AplicationServices.McContext.Images.IMG_SPECIFICATION)
      {
         if ((prjType == KmProject.PrjType.Unk) || (prjType == KmProject.PrjType.KM))
         {
            m_children.Add(new CommandUpdateKMSpecification());
            m_children.Add(new CommandUpdateKMStatement());
            m_children.Add(new CommandUpdateKMElementsSpecification());
         }

         if ((prjType == KmProject.PrjType.Unk) || (prjType == KmProject.PrjType.RF) || (prjType == KmProject.PrjType.AC))
         {
            m_children.Add(new CommandRFElementsSpecification());
            m_children.Add(new CommandRFGroupSpecification());
            m_children.Add(new CommandRFDetailsList());
            m_children.Add(new CommandRFListOfSteel());
         }
      }

      public override IEnumerable<ICommandItem> Children
      {
         // Returns the list itself, built once in the constructor; the project type is not checked
         // again.
         get { return m_children; }
      }

   }

}
