namespace Alsalio.Update
{
}
