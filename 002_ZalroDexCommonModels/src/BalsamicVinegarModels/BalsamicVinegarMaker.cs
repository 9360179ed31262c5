namespace ZalroDex.Common.Models.BalsamicVinegarModels
{
    
}
