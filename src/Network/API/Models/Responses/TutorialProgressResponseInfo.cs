/*
 * A response with no payload fields, whose ToString always returns one fixed string.
 */
namespace Belretec.Network.API.Models.Responses {
    [InfoType("TutorialProgressResponseInfo")]
    public class TutorialProgressResponseInfo : ResponseInfoBase {

        public TutorialProgressResponseInfo() {
        }

        public override string ToString() {
            return "TutorialProgressResponseInfo ( )";
        }
    }

}
