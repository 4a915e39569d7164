namespace ZenviNia.GH
{
}
