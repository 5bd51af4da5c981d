// Working replacement of the maker's framework HttpResponse: the callback of an HttpConnection request.
using LitJson;

namespace Miroza.UI
{
    // done: an answer came back (false: no answer in time); success: the server said yes;
    // data: the answer's "data" (an empty object on failure); parameters: what was sent, by name
    public delegate void HttpResponse(bool done, bool success, JsonData data, JsonData parameters);
}
