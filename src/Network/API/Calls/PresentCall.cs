/*
 * Handles present boxes. It has a POST that updates box state and two paged GETs for opened and
 * unopened boxes. Further POSTs receive boxes by id and redeem a serial code. The list methods
 * default to ten items from the start and put paging in the query string, and their make methods
 * take the same defaults.
 */
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Requests;
using Belretec.Network.API.Models.Responses;
using System.Collections.Generic;
namespace Belretec.Network.API.Calls
{
    public class PresentCall
    {
        private BelretecClient client;
        public PresentCall(BelretecClient client)
        {
            this.client = client;
        }
        /// <summary>
        /// Posts an empty body, so only the path identifies the action.
        /// </summary>
        public APIRequest<UpdateBoxStateResponseInfo> UpdateBoxState()
        {
            var parameters = new Dictionary<string,object> {
            };
            return client.Post<UpdateBoxStateResponseInfo>("/api/present/update/box_state", parameters);
        }
        /// <summary>
        /// Paging goes in the query string: start 20 and count 10 give
        /// "/api/present/open_box_list?start=20&amp;count=10", the third page of ten.
        /// </summary>
        public APIRequest<OpenBoxListResponseInfo> OpenBoxList(int start = 0, int count = 10)
        {
            return client.Get<OpenBoxListResponseInfo>($"/api/present/open_box_list?start={start}&count={count}");
        }
        public OpenBoxListRequestInfo makeOpenBoxListRequestInfo(int start = 0, int count = 10)
        {
            return new OpenBoxListRequestInfo(start, count);
        }
        public APIRequest<UnopenBoxListResponseInfo> UnopenBoxList(int start = 0, int count = 10)
        {
            return client.Get<UnopenBoxListResponseInfo>($"/api/present/unopen_box_list?start={start}&count={count}");
        }
        public UnopenBoxListRequestInfo makeUnopenBoxListRequestInfo(int start = 0, int count = 10)
        {
            return new UnopenBoxListRequestInfo(start, count);
        }
        /// <summary>
        /// Several ids can be received in one post; the list is sent as given, duplicates included.
        /// </summary>
        public APIRequest<ReceiveResponseInfo> Receive(List<long> presentBoxIds)
        {
            var parameters = new Dictionary<string,object> {
                { "presentBoxIds", presentBoxIds},
            };
            return client.Post<ReceiveResponseInfo>("/api/present/receive", parameters);
        }
        public APIRequest<SerialCodeResponseInfo> SerialCode(string serialCode)
        {
            var parameters = new Dictionary<string,object> {
                { "serialCode", serialCode},
            };
            return client.Post<SerialCodeResponseInfo>("/api/present/serial_code", parameters);
        }
    }
}
