namespace LorreLia
{
    //
    //verifica semantica dei codici: l'algoritmo dei codici del produttore non è disponibile qui,
    //quindi nessun codice viene riconosciuto e ogni richiesta è rifiutata
    //
    public class LorreLia
    {
        public ValneviaProduct CheckCode(string request)
        {
            return new ValneviaProduct(ValneviaProduct.ValneviaProductCode.notRecognized, request, "", 0, "", -1, "Code not recognized");
        }
    }
}
