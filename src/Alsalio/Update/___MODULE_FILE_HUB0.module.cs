#pragma warning disable 1591

namespace Alsalio.Update
{
}
#pragma warning restore 1591
