/*
 * Carries a numeric id and three string credentials in one response, and its ToString keeps two of
 * those strings out of any log text.
 */
namespace Belretec.Network.API.Models.Responses {
    [InfoType("TutorialFinishResponseInfo")]
    public class TutorialFinishResponseInfo : ResponseInfoBase {
        public long    id;
        public string  consumerKey;
        public string  consumerSecret;
        public string  sessionKey;

        /// <summary>
        /// Used when the fields are filled in afterwards, so until then id is 0 and the three
        /// strings are null.
        /// </summary>
        public TutorialFinishResponseInfo() {
        }

        public TutorialFinishResponseInfo(long id, string consumerKey, string consumerSecret, string sessionKey) {
            this.id             = id;
            this.consumerKey    = consumerKey;
            this.consumerSecret = consumerSecret;
            this.sessionKey     = sessionKey;
        }

        /// <summary>
        /// Unlike the masked fields, id and consumerKey are printed as they are, and a null
        /// consumerKey prints as an empty segment because string.Concat treats null as empty.
        /// </summary>
        public override string ToString() {
            // The output masks consumerSecret and sessionKey, so anything that logs this object
            // does not reveal those values.
            return string.Concat("TutorialFinishResponseInfo ( ",
                                                               "id: ",             id,
                                                               ", consumerKey: ",  consumerKey,
                                                               ", consumerSecret: ",
                                                                                   "***",
                                                               ", sessionKey: ",   "***",
                                                               ")"                 );
        }
    }

}
