/*
 * Button type that adds nothing to TBBaseButton; its constructor and Dispose only defer to the
 * base class.
 */
namespace Siemens.Welrator.Hmi.Utah.Library
{
    public class TBFlatButton : TBBaseButton
    {
        public TBFlatButton()
        {
        }

        protected override void Dispose(bool disposing)
        {
            // Cleanup base class and ourself
            base.Dispose(disposing);
        }
    }

}
