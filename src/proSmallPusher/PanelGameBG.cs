/*
 * Background panel with no behaviour of its own. It only passes its asset path to BasePanel and
 * keeps the base event wiring.
 */
namespace proSmallPusher
{
    public class PanelGameBG : BasePanel
    {
        public PanelGameBG()
        {
            ABpath("Panel/PanelGameBG");
        }

        protected override void _OnInit()
        {
        }

        protected override void _AddEvent()
        {
            base._AddEvent();
        }

        protected override void _RemoveAtAll()
        {
        }
    } 
}
