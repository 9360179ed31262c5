/*
 * Contract that turns a text query into a list of event strings.
 */
using System.Collections.Generic;

namespace ZalroDex.Services.ServiceInterfaces
{
    public interface ICalagatorService
    {
        List<string> FindApplicableEvents(string query);
    }
}
