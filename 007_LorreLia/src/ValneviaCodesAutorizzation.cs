/*
 * Decides whether a parsed code may be unlocked for a given user, email and requesting IP, and
 * records every outcome, early rejections included, in a log table through writeLOG.
 * requestAutorizzation first checks the email format, the IP text and that the user ID exists in
 * the first database. It then passes the code to LorreLia.CheckCode and chooses one of five
 * verifiers by the resulting product code. The verifiers read and update activation and license
 * tables, mostly in the second database, and return either the product or the result of its
 * SetError. Every query opens and closes its own connection in try/finally, so no connection stays
 * open between steps and no transaction groups them.
 */
using System;
using System.Net;
using System.Linq;
using System.ComponentModel.DataAnnotations;
using MySql.Data.MySqlClient;

namespace LorreLia
{
    //
    //questa è la classe che si occupa di verificare la validità di un codice di abilitazione
    //
    public class ValneviaCodesAutorizzation
    {
        /// <summary>
        /// Connection string for the database holding users and registration_devices; used only by
        /// the user-ID check in requestAutorizzation and by verifyDeviceIDforUnlock.
        /// </summary>
        string connectionString_database;
        /// <summary>
        /// Connection string for the database holding tbuserstandalone, tbluserlicense, tbllicenses
        /// and tblicenceslog; used by the remaining verifiers, grantRequestedCode and writeLOG.
        /// </summary>
        string connectionString_winspiroProUpd;
        /// <summary>
        /// Retransmission ceiling for one serial on one network license: stored Duplicate values 0,
        /// 1 and 2 are incremented and granted, and 3 or more is refused with -13.
        /// </summary>
        private const int NUM_MAX_DUPLICATE = 3;
        /// <summary>
        /// Retransmission ceiling for one standalone serial per email, user and product: Duplicate
        /// values 0 through 19 are incremented and granted, and 20 or more is refused with -18.
        /// </summary>
        private const int NUM_MAX_StandAlone_DUPLICATE = 20;
        /// <summary>
        /// Base number of standalone rows a user may hold for one email and product before the
        /// yearly allowance and the exception table are consulted.
        /// </summary>
        private const int NUM_MAX_StandAlone_ACTIVATION = 5;
        /// <summary>
        /// Only stores the two connection strings; no connection is opened until a request arrives.
        /// </summary>
        public ValneviaCodesAutorizzation(string connectionString_database, string connectionString_winspiroProUpd)
        {
            this.connectionString_database = connectionString_database;
            this.connectionString_winspiroProUpd = connectionString_winspiroProUpd;
        }
        //
        //interfaccia principale della dll
        //
        public ValneviaProduct requestAutorizzation(int userID, string email, string request, string ipRequestNumber)
        {
            // Used only for the user-ID lookup below; each later step builds its own connection.
            MySqlConnection mySqlConnection = new MySqlConnection(connectionString_database);
            //
            //controllo email
            //
            var emailValidator = new EmailAddressAttribute();
            // An invalid address ends the request here with -16, before any database is read, yet
            // the failure still goes through writeLOG like every other outcome.
            if (emailValidator.IsValid(email) == false)
            {
                return writeLOG(new ValneviaProduct(ValneviaProduct.ValneviaProductCode.notRecognized, request, "", 0, "", -16, "Email is not valid"), email, userID, ipRequestNumber);
            }

            //
            //controllo ip
            //
            IPAddress ip;
            // TryParse accepts IPv4 and IPv6 text alike; the parsed address is not used
            // afterwards, and the raw string is what reaches the log.
            if (IPAddress.TryParse(ipRequestNumber, out ip) == false)
            {
                return writeLOG(new ValneviaProduct(ValneviaProduct.ValneviaProductCode.notRecognized, request, "", 0, "", -23, "IpReq is not valid"), email, userID, ipRequestNumber);
            }
            //
            //cerco lo userID
            //
            MySqlCommand mySqlCommand = new MySqlCommand("select count(*) from users where ID=@user", mySqlConnection);
            mySqlCommand.Parameters.AddWithValue("@user", userID);
            try
            {
                mySqlConnection.Open();
                // count(*) comes back as a number, so comparing its text with "0" lets any
                // non-zero row count continue to the code check.
                if (mySqlCommand.ExecuteScalar().ToString() == "0")
                {
                    // The finally block closes the connection again after this return; Close on an
                    // already closed MySqlConnection is allowed.
                    mySqlConnection.Close();
                    return writeLOG(new ValneviaProduct(ValneviaProduct.ValneviaProductCode.notRecognized, request, "", 0, "", -15, "UserID is not valid"), email, userID, ipRequestNumber);
                }
            }
            catch (Exception ex)
            {
                // Any exception from Open or from the count is reported as -119 with the exception
                // text appended, and the code is never parsed.
                return writeLOG(new ValneviaProduct(ValneviaProduct.ValneviaProductCode.notRecognized, request, "", 0, "", -119, "internal error on email verifing " + ex.Message), email, userID, ipRequestNumber);
            }
            finally
            {
                mySqlConnection.Close();
            }

            //
            //verifica che il codice sia semanticamente corretto.
            //
            ValneviaProduct valneviaProduct = new LorreLia().CheckCode(request);

            //
            //prendo diverse azioni a seconda di che codice prodotto mi è stato passato.
            //

            switch (valneviaProduct.productCode)
            {
                // These nine product codes share the standalone path, where a serial is bound to
                // the email, user ID and product, with a retransmission quota and an activation
                // quota.
                case ValneviaProduct.ValneviaProductCode.winspiroProPin22:
                case ValneviaProduct.ValneviaProductCode.winspiroExpressPin22:
                case ValneviaProduct.ValneviaProductCode.winspiroProPin8:
                case ValneviaProduct.ValneviaProductCode.winspiroExpressPin8:
                case ValneviaProduct.ValneviaProductCode.winspiroLightPin8:
                case ValneviaProduct.ValneviaProductCode.ValneviaSpiroProgramID_registration_iOS:
                case ValneviaProduct.ValneviaProductCode.ValneviaSpiroProgramID_registration_Android:
                case ValneviaProduct.ValneviaProductCode.ValneviaSpiroProProgramID_registration_windows:
                case ValneviaProduct.ValneviaProductCode.ValneviaSpiroProProgramID_registration_macOS:
                    valneviaProduct = verifyStandaloneRegistration(valneviaProduct, email, userID, ipRequestNumber);
                    break;
                // These four program-ID codes pass only if a standalone row with the same last six
                // serial characters already exists for this email and user.
                case ValneviaProduct.ValneviaProductCode.winspiroProProgramID:
                case ValneviaProduct.ValneviaProductCode.winspiroLightProgramID:
                case ValneviaProduct.ValneviaProductCode.ValneviaSpiroProgramID:
                case ValneviaProduct.ValneviaProductCode.ValneviaSpiroProProgramID:
                    //
                    //il seriale di questi codici programId sono la concatenazione di: productcode serialNumber da 6 cifre
                    //questo seriale serve a validare il codice esterno stand alone per farlo funzionare su web platform
                    //
                    valneviaProduct = verifyProgramIDforUnlock(valneviaProduct, email, userID, ipRequestNumber);
                    break;
                // The network program ID is matched against rows that verifyNetworkLicense inserts
                // into tbluserlicense.
                case ValneviaProduct.ValneviaProductCode.winspiroNetProgramID:
                    //
                    //il seriale di questi codici programId sono la concatenazione di: productcode serialNumber da 6 cifre
                    //questo seriale serve a validare il codice esterno network per farlo funzionare su web platform
                    //
                    valneviaProduct = verifyWinspiroNetProgramIDforUnlock(valneviaProduct, email, userID, ipRequestNumber);
                    break;
                // The network PIN goes through license seat accounting keyed by licenseNumber, not
                // only by serial.
                case ValneviaProduct.ValneviaProductCode.winspiroNetPin22:
                    //
                    //occorre qui pure controllare che una seriale corrisponda sempre ad una stessa mail
                    //
                    valneviaProduct = verifyNetworkLicense(valneviaProduct, email, userID, ipRequestNumber);
                    break;
                // Device IDs are bound to the first user who presents them.
                case ValneviaProduct.ValneviaProductCode.SpirolabDeviceID:
                case ValneviaProduct.ValneviaProductCode.SpirodocDeviceID:
                    valneviaProduct = verifyDeviceIDforUnlock(valneviaProduct, email, userID, ipRequestNumber);
                    break;
                // Any other product code, notRecognized included, skips every database check and
                // is logged as CheckCode returned it.
                default:
                    break;
            }
            //
            //scrivo il log
            //
            return writeLOG(valneviaProduct, email, userID, ipRequestNumber);
        }

        /// <summary>
        /// Handles a standalone serial in stages: a row already stored for this serial, email, user
        /// and product is a retransmission counted in Duplicate. Otherwise the user's rows for the
        /// product are compared with the base quota, then with a yearly allowance, then with a
        /// per-email exception limit. A request that passes any stage is stored by
        /// grantRequestedCode.
        /// </summary>
        private ValneviaProduct verifyStandaloneRegistration(ValneviaProduct valneviaProduct, string email, int userID, string ipRequestNumber)
        {
            MySqlConnection mySqlConnection = new MySqlConnection(connectionString_winspiroProUpd);
            MySqlCommand mySqlCommand = new MySqlCommand("select Duplicate from tbuserstandalone where SerNo=@SerNo and email=@email and UserID=@UserID and Product=@productCode", mySqlConnection);
            mySqlCommand.Parameters.AddWithValue("@SerNo", valneviaProduct.serialNumber);
            mySqlCommand.Parameters.AddWithValue("@email", email);
            mySqlCommand.Parameters.AddWithValue("@UserID", userID);
            mySqlCommand.Parameters.AddWithValue("@productCode", (int)valneviaProduct.productCode);

            // -1 stands for no row: ExecuteScalar returns null when the select matches nothing,
            // and then the value stays -1.
            int duplicate = -1;
            try
            {
                mySqlConnection.Open();
                Object o = mySqlCommand.ExecuteScalar();
                if (o != null)
                {
                    // Any stored value, 0 included, makes duplicate non-negative and sends the
                    // request to the retransmission branch.
                    duplicate = (int)o;
                }
            }
            catch (Exception ex)
            {
                // A read failure ends with -112 before anything is written.
                return valneviaProduct.SetError(-112, "internal error on read duplicate " + ex.Message);
            }
            finally { mySqlConnection.Close(); }

            //
            //questo serial number è già stato utilizzato dall'utente
            //
            if (duplicate >= 0)
            {
                // Example: a stored Duplicate of 19 is raised to 20 and granted, and the next
                // request with the same serial reads 20 and is refused.
                if (duplicate < NUM_MAX_StandAlone_DUPLICATE)
                {
                    //incremento le ritrasmissioni
                    mySqlCommand = new MySqlCommand("UPDATE tbuserstandalone " +
                                                   "SET Duplicate=@duplicate, DateActivation=now() " +
                                                   "WHERE SerNo=@SerNo and email=@email and UserID=@UserID and Product=@productCode", mySqlConnection);
                    // DateActivation is also reset to now(), which moves this row's date forward
                    // and can therefore change the MIN(DateActivation) that the yearly allowance
                    // is based on.
                    mySqlCommand.Parameters.AddWithValue("@duplicate", duplicate + 1);
                    mySqlCommand.Parameters.AddWithValue("@SerNo", valneviaProduct.serialNumber);
                    mySqlCommand.Parameters.AddWithValue("@email", email);
                    mySqlCommand.Parameters.AddWithValue("@UserID", userID);
                    mySqlCommand.Parameters.AddWithValue("@productCode", (int)valneviaProduct.productCode);
                    try
                    {
                        mySqlConnection.Open();
                        mySqlCommand.ExecuteNonQuery();
                    }
                    catch (Exception ex)
                    {
                        // If the update fails, the request is refused with -111 and the stored
                        // counter keeps its old value.
                        return valneviaProduct.SetError(-111, "internal error on write duplicate " + ex.Message);
                    }
                    finally { mySqlConnection.Close(); }
                    //
                    //autorizzo lo sblocco
                    //
                }
                else
                {
                    //
                    //blocco lo sblocco perchè ho superato la quota di ritrasmissioni con il solito serial number
                    //
                    return valneviaProduct.SetError(-18, "DENIED StandAlone Duplicate >=" + NUM_MAX_StandAlone_DUPLICATE.ToString());
                }
                // A retransmission inserts no new row, so it never adds to the activation count
                // checked below.
                return valneviaProduct;
            }

            //
            //normalmente non è stato mai utilizzato questo serial number ma occorre controllare che l'utente non superi le 5 attivazioni
            //
            mySqlCommand = new MySqlCommand("select count(*) from tbuserstandalone where email=@email and UserID=@UserID and Product=@productCode", mySqlConnection);
            // The count covers every serial this user registered for the same product. The serial
            // itself is not filtered, because the lookup above already found no row for it.
            mySqlCommand.Parameters.AddWithValue("@email", email);
            mySqlCommand.Parameters.AddWithValue("@UserID", userID);
            mySqlCommand.Parameters.AddWithValue("@productCode", (int)valneviaProduct.productCode);

            // MySQL returns count(*) as a 64-bit integer, hence the long variable and the cast.
            long numActivations = 0;
            try
            {
                mySqlConnection.Open();
                numActivations = (long)mySqlCommand.ExecuteScalar();
            }
            catch (Exception ex)
            {
                return valneviaProduct.SetError(-110, "internal error on read activations " + ex.Message);
            }
            finally { mySqlConnection.Close(); }

            //
            //l'utente ha avuto già 5 attivazioni, vediamo se ha diritto di attivare oltre
            //
            if (numActivations >= NUM_MAX_StandAlone_ACTIVATION)
            {
                //
                //recupero la data minima
                //
                mySqlCommand = new MySqlCommand("select MIN(DateActivation) from tbuserstandalone where email=@email and UserID=@UserID and Product=@productCode", mySqlConnection);
                // The oldest activation date among this user's rows for the product is the
                // starting point of the yearly allowance.
                mySqlCommand.Parameters.AddWithValue("@email", email);
                mySqlCommand.Parameters.AddWithValue("@UserID", userID);
                mySqlCommand.Parameters.AddWithValue("@productCode", (int)valneviaProduct.productCode);

                DateTime minDate;
                try
                {
                    mySqlConnection.Open();
                    minDate = (DateTime)mySqlCommand.ExecuteScalar();
                }
                catch (Exception ex)
                {
                    return valneviaProduct.SetError(-141, "internal error on read first date activations " + ex.Message);
                }
                finally { mySqlConnection.Close(); }


                // Two extra activations are granted for each whole 365-day span since the oldest
                // activation, and integer division drops the partial year. Example: 800 days gives
                // 800/365 = 2, so free = 4. With 364 days, free = 0.
                int free = ((((DateTime.Now - minDate).Days / 365)) * 2);


                // numActivations counts rows already stored, so the strict comparison lets the row
                // count grow to 5 + free. When free is 0 this test always fails, because reaching
                // this point needs at least 5 rows.
                if (numActivations < NUM_MAX_StandAlone_ACTIVATION + free)
                {
                    return grantRequestedCode(valneviaProduct, email, userID, ipRequestNumber);
                }
                else
                {
                    //
                    //recupero le attivazioni consentite
                    //
                    int excetpionValue = 0;
                    // The exception limit is keyed by email only, not by user ID or product. With
                    // no row, excetpionValue stays 0, and the request is denied because
                    // numActivations is already at least 5.
                    mySqlCommand = new MySqlCommand("select numMaxActivation from tbuserstandaloneException where email=@email", mySqlConnection);
                    mySqlCommand.Parameters.AddWithValue("@email", email);
                    try
                    {
                        mySqlConnection.Open();
                        Object o = mySqlCommand.ExecuteScalar();
                        if (o != null)
                        {
                            excetpionValue = (int)o;
                        }
                    }
                    catch (Exception ex)
                    {
                        return valneviaProduct.SetError(-140, "internal error on read activations exception " + ex.Message);
                    }
                    finally { mySqlConnection.Close(); }

                    // The exception value replaces the quota rather than adding to it. Example:
                    // numMaxActivation 10 admits requests while fewer than 10 rows exist.
                    if (numActivations < excetpionValue)
                    {
                        return grantRequestedCode(valneviaProduct, email, userID, ipRequestNumber);
                    }
                    else
                    {
                       // -19 is returned only after the base quota, the yearly allowance and the
                       // exception limit have all been exceeded.
                       return valneviaProduct.SetError(-19, "DENIED Too many Stand Alone");
                    }
                }
            }
            else
            {
                // Below the base quota, the serial is stored with no date check.
                return grantRequestedCode(valneviaProduct, email, userID, ipRequestNumber);
            }

        }


        /// <summary>
        /// Inserts the standalone row that later counts toward the activation quota and that
        /// verifyProgramIDforUnlock matches. Duplicate is not listed in the insert, so its value
        /// for a new row is left to the table definition.
        /// </summary>
        private ValneviaProduct grantRequestedCode(ValneviaProduct valneviaProduct, string email, int userID, string ipRequestNumber)
        {
            MySqlConnection mySqlConnection = new MySqlConnection(connectionString_winspiroProUpd);
            MySqlCommand mySqlCommand = new MySqlCommand(
                "INSERT INTO tbuserstandalone " +
                "(UserID, Email, SerNo,DateActivation,Product) " +
                "VALUES(@UserID, @email, @SerNo,now(), @productCode)", mySqlConnection);
            mySqlCommand.Parameters.AddWithValue("@UserID", userID);
            mySqlCommand.Parameters.AddWithValue("@email", email);
            mySqlCommand.Parameters.AddWithValue("@SerNo", valneviaProduct.serialNumber);
            mySqlCommand.Parameters.AddWithValue("@productCode", (int)valneviaProduct.productCode);
            try
            {
                mySqlConnection.Open();
                mySqlCommand.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                // If the insert fails, -113 is returned even though every quota passed, so the
                // code is not granted.
                return valneviaProduct.SetError(-113, "internal error on write new standalone " + ex.Message);
            }
            finally { mySqlConnection.Close(); }
            return valneviaProduct;
        }

        //
        //questi codici possono essere validati solo se l'email è corretta, il seriale presente nel DB.
        //
        private ValneviaProduct verifyProgramIDforUnlock(ValneviaProduct valneviaProduct, string email, int userID, string ipRequestNumber)
        {
            // The check reads only tbuserstandalone in the second database and writes nothing.
            MySqlConnection mySqlConnection = new MySqlConnection(connectionString_winspiroProUpd);
            // Both sides are compared on their last six characters only, and the product code is
            // not filtered. Example: a stored serial ending in 004711 matches any request serial
            // ending in 004711, as long as the email and user ID are the same.
            MySqlCommand mySqlCommand = new MySqlCommand("select count(*) from tbuserstandalone where right(SerNo,6)=right(@SerNo,6) and email=@email and UserID=@UserID", mySqlConnection);
            mySqlCommand.Parameters.AddWithValue("@SerNo", valneviaProduct.serialNumber);
            mySqlCommand.Parameters.AddWithValue("@email", email);
            mySqlCommand.Parameters.AddWithValue("@UserID", userID);

            long registeredStandAlone = 0;
            try
            {
                mySqlConnection.Open();
                // count(*) comes back as a 64-bit value, hence the long cast.
                registeredStandAlone = (long)mySqlCommand.ExecuteScalar();
            }
            catch (Exception ex)
            {
                return valneviaProduct.SetError(-112, "internal error on read registered records " + ex.Message);
            }
            finally { mySqlConnection.Close(); }
            //
            //il seriale unlock ha trovato un seriale standalone associabile nel DB
            //
            if (registeredStandAlone > 0)
            {
                // At least one matching standalone row is enough; the number of matches is not
                // limited.
                return valneviaProduct;
            }
            else
            {
                // -300 is also used by verifyDeviceIDforUnlock when a device belongs to another
                // user.
                return valneviaProduct.SetError(-300, "DENIED This code not correspondig to the email provided");
            }

        }
        //
        //questi codici possono essere validati solo se l'email è corretta, il seriale presente nel DB.
        //
        private ValneviaProduct verifyWinspiroNetProgramIDforUnlock(ValneviaProduct valneviaProduct, string email, int userID, string ipRequestNumber)
        {
            // Unlike the standalone variant, this query matches tbluserlicense on the last six
            // serial characters and the email only. User ID is not part of the filter.
            MySqlConnection mySqlConnection = new MySqlConnection(connectionString_winspiroProUpd);
            MySqlCommand mySqlCommand = new MySqlCommand("select count(*) from tbluserlicense where right(SerNo,6)=right(@SerNo,6) and email=@email", mySqlConnection);
            mySqlCommand.Parameters.AddWithValue("@SerNo", valneviaProduct.serialNumber);
            mySqlCommand.Parameters.AddWithValue("@email", email);

            long registeredStandAlone = 0;
            try
            {
                mySqlConnection.Open();
                registeredStandAlone = (long)mySqlCommand.ExecuteScalar();
            }
            catch (Exception ex)
            {
                return valneviaProduct.SetError(-112, "internal error on read registered records " + ex.Message);
            }
            finally { mySqlConnection.Close(); }
            //
            //il seriale unlock ha trovato un seriale network associabile nel DB
            //
            if (registeredStandAlone > 0)
            {
                // Matching rows are inserted only by verifyNetworkLicense, so a network PIN
                // activation must come before this unlock.
                return valneviaProduct;
            }
            else
            {
                // -310 is returned when no network row ends with the same six characters for this
                // email.
                return valneviaProduct.SetError(-310, "DENIED workstation not registered");
            }
        }


        /// <summary>
        /// Binds a device registration code to the first user who presents it, using the first
        /// database. The same user is always accepted again, and any other user is refused.
        /// </summary>
        private ValneviaProduct verifyDeviceIDforUnlock(ValneviaProduct valneviaProduct, string email, int userID, string ipRequestNumber)
        {
            MySqlConnection mySqlConnection = new MySqlConnection(connectionString_database);
            MySqlCommand mySqlCommand = new MySqlCommand("select id_user from registration_devices where reg_code=@reg_code", mySqlConnection);
            mySqlCommand.Parameters.AddWithValue("@reg_code", valneviaProduct.serialNumber);

            // 0 means no row was found, so a stored id_user of 0 is handled exactly like an
            // unregistered device.
            int registered = 0;
            try
            {
                mySqlConnection.Open();
                Object o = mySqlCommand.ExecuteScalar();
                if (o != null)
                {
                    registered = (int)o;
                }
            }
            catch (Exception ex)
            {
                return valneviaProduct.SetError(-112, "internal error on read device registered " + ex.Message);
            }
            finally { mySqlConnection.Close(); }
            //
            //il dispositivo è già registrato da questo utente
            //
            if (registered == userID)
            {
                // The same user presenting the same device again is granted, with no write.
                return valneviaProduct;
            }
            else
            {
                //
                //se registered è ZERO nessuno si è ancora registrato con questo dispositvo lo inserisco nel record
                //
                if (registered == 0)
                {
                    // The first claim inserts the binding, and every later request for this
                    // reg_code is compared with this id_user.
                    MySqlCommand mySqlCommand1 = new MySqlCommand("INSERT INTO registration_devices " +
                                                                    "(id_user, reg_type, reg_code, reg_winspiropro, reg_data) " +
                                                                    "VALUES (@id_user,@reg_type,@reg_code,@reg_winspiropro,@reg_data)", mySqlConnection);
                    mySqlCommand1.Parameters.AddWithValue("@id_user", userID);
                    // Only the two device product codes reach this method, so anything other than
                    // SpirodocDeviceID is SpirolabDeviceID.
                    string reg_type = valneviaProduct.productCode == ValneviaProduct.ValneviaProductCode.SpirodocDeviceID ? "spirodoc" : "spirolab";
                    mySqlCommand1.Parameters.AddWithValue("@reg_type", reg_type);
                    mySqlCommand1.Parameters.AddWithValue("@reg_code", valneviaProduct.serialNumber);
                    mySqlCommand1.Parameters.AddWithValue("@reg_winspiropro", 0);
                    // reg_data gets an OLE Automation date, a double whose whole part counts days
                    // and whose fraction is the time of day, so noon adds 0.5.
                    mySqlCommand1.Parameters.AddWithValue("@reg_data", DateTime.Now.ToOADate());

                    try
                    {
                        mySqlConnection.Open();
                        mySqlCommand1.ExecuteNonQuery();
                    }
                    catch (Exception ex)
                    {
                        // An insert failure reuses -112, the same code as the read failure above.
                        return valneviaProduct.SetError(-112, "internal error on insert device " + ex.Message);
                    }
                    finally { mySqlConnection.Close(); }
                    return valneviaProduct;
                }
                else
                {
                    // A device already bound to a different user is refused with -300. The message
                    // mentions email, but the comparison is on user ID.
                    return valneviaProduct.SetError(-300, "DENIED This device not correspondig to the email provided");
                }
            }

        }

        /// <summary>
        /// Runs in a fixed order. First the license must exist. If the license is bound to an
        /// email, the email and user ID must match. A serial already seen on this license is then
        /// treated as a retransmission. Otherwise a seat is taken, either within UsersPaid or, once
        /// a month, within twice UsersPaid.
        /// </summary>
        private ValneviaProduct verifyNetworkLicense(ValneviaProduct valneviaProduct, string email, int userID, string ipRequestNumber)
        {
            MySqlConnection mySqlConnection = new MySqlConnection(connectionString_winspiroProUpd);
            //
            //VERIFICO L'ESISTENZA DELLA SERIAL
            //
            MySqlCommand mySqlCommand = new MySqlCommand("select LicNo from tbllicenses where LicNo=@LicNo", mySqlConnection);
            // The license row is found by licenseNumber, while the retransmission check below uses
            // serialNumber together with it.
            mySqlCommand.Parameters.AddWithValue("@LicNo", valneviaProduct.licenseNumber);

            // 0 stands for no license row, which sends the request to the -10 denial.
            long LicNumber = 0;
            try
            {
                mySqlConnection.Open();
                Object o = mySqlCommand.ExecuteScalar();
                if (o != null)
                {
                    LicNumber = (int)o;
                }
            }
            catch (Exception ex)
            {
                return valneviaProduct.SetError(-101, "internal error on read network LicNum " + ex.Message);
            }
            finally { mySqlConnection.Close(); }
            //
            //il seriale unlock non ha trovato un seriale network valido nel DB
            //
            if (LicNumber == 0)
            {
                // Nothing has been written when this denial is returned.
                return valneviaProduct.SetError(-10, "DENIED Invalid network license number");
            }

            //
            //VERIFICO L'EMAIL
            //
            mySqlCommand = new MySqlCommand("select Email from tbllicenses where LicNo=@LicNo", mySqlConnection);
            mySqlCommand.Parameters.AddWithValue("@LicNo", valneviaProduct.licenseNumber);
            // Email, UserID, UsersPaid and UsersActivated are each read with a separate query on
            // the same LicNo, each with its own open and close.
            string e_MailRegistered = "";
            try
            {
                mySqlConnection.Open();
                Object o = mySqlCommand.ExecuteScalar();
                if (o != null)
                {
                    e_MailRegistered = o.ToString();
                }
            }
            catch (Exception ex)
            {
                return valneviaProduct.SetError(-102, "internal error on read network email " + ex.Message);
            }
            finally { mySqlConnection.Close(); }
            // A stored Email of "0" means the license is not yet bound, and both the email and
            // user checks are skipped.
            if (!e_MailRegistered.Equals("0"))
            {
                // string.Equals is ordinal and case-sensitive, so a stored address that differs
                // only in letter case is refused with -20.
                if (e_MailRegistered.Equals(email) == false)
                {
                    return valneviaProduct.SetError(-20, "DENIED Email not corresponding to the network email provided");
                }
                //
                // SE NON è LA PRIMA VOLTA CHE VIENE REGISTRATO UN NUMERO DI LICENZA O LA LICENZA NON ERA MULTIPLA VERIFICO CHE L'UTENTE SIA CORRETTO
                //

                mySqlCommand = new MySqlCommand("select UserID from tbllicenses where LicNo=@LicNo", mySqlConnection);
                mySqlCommand.Parameters.AddWithValue("@LicNo", valneviaProduct.licenseNumber);
                string UserIDRegistered = "";

                try
                {
                    mySqlConnection.Open();
                    Object o = mySqlCommand.ExecuteScalar();
                    if (o != null)
                    {
                        UserIDRegistered = o.ToString();
                    }
                }
                catch (Exception ex)
                {
                    return valneviaProduct.SetError(-103, "internal error on read network UserID " + ex.Message);
                }
                finally { mySqlConnection.Close(); }
                // The stored UserID is read as text and compared numerically with the caller's ID.
                if (int.Parse(UserIDRegistered) != userID)
                {
                    // This -20 shares its number with the email mismatch, and only the message
                    // tells the two apart.
                    return valneviaProduct.SetError(-20, "DENIED UserID not corresponding to the network UserID registered");
                }
            }

            //
            //VEDO SE LE SERIALI ARRIVANO PIÙ VOLTE E CONSENTO LE RITRASMISSIONI
            //

            mySqlCommand = new MySqlCommand("select Duplicate from tbluserlicense where SerNo=@SerNo and LicNo=@LicNo", mySqlConnection);
            // A retransmission is identified by serial and license together, so the same serial on
            // a different license counts as new.
            mySqlCommand.Parameters.AddWithValue("@SerNo", valneviaProduct.serialNumber);
            mySqlCommand.Parameters.AddWithValue("@LicNo", valneviaProduct.licenseNumber);
            // -1 stands for no tbluserlicense row, which sends the request to seat accounting.
            int duplicate = -1;
            try
            {
                mySqlConnection.Open();
                Object o = mySqlCommand.ExecuteScalar();
                if (o != null)
                {
                    duplicate = (int)o;
                }
            }
            catch (Exception ex)
            {
                return valneviaProduct.SetError(-114, "internal error on read network Duplicate " + ex.Message);
            }
            finally { mySqlConnection.Close(); }
            //
            //questo serial number è già stato utilizzato dall'utente
            //
            if (duplicate >= 0)
            {
                // With NUM_MAX_DUPLICATE at 3, stored values 0, 1 and 2 become 1, 2 and 3 and are
                // granted, and a stored 3 is refused.
                if (duplicate < NUM_MAX_DUPLICATE)
                {
                    //
                    //incremento le ritrasmissioni
                    //
                    mySqlCommand = new MySqlCommand("UPDATE tbluserlicense " +
                                                   "SET Duplicate=@duplicate, DateActivation=now() " +
                                                   "WHERE SerNo=@SerNo and LicNo=@LicNo", mySqlConnection);
                    // DateActivation is refreshed as well, which moves this row forward in the
                    // newest-date lookup used by the monthly extra-seat rule.
                    mySqlCommand.Parameters.AddWithValue("@duplicate", duplicate + 1);
                    mySqlCommand.Parameters.AddWithValue("@SerNo", valneviaProduct.serialNumber);
                    mySqlCommand.Parameters.AddWithValue("@LicNo", valneviaProduct.licenseNumber);
                    try
                    {
                        mySqlConnection.Open();
                        mySqlCommand.ExecuteNonQuery();
                    }
                    catch (Exception ex)
                    {
                        return valneviaProduct.SetError(-104, "internal error on write network duplicate " + ex.Message);
                    }
                    finally { mySqlConnection.Close(); }



                    //
                    //cambio il record della licence con l'utente e l'email
                    //
                    mySqlCommand = new MySqlCommand("UPDATE tbllicenses " +
                                                   "SET Email=@email, UserID=@UserID " +
                                                   "WHERE LicNo=@LicNo", mySqlConnection);
                    // A retransmission also rebinds the license to the caller's email and user ID
                    // without changing UsersActivated.
                    mySqlCommand.Parameters.AddWithValue("@email", email);
                    mySqlCommand.Parameters.AddWithValue("@UserID", userID);
                    mySqlCommand.Parameters.AddWithValue("@LicNo", valneviaProduct.licenseNumber);
                    try
                    {
                        mySqlConnection.Open();
                        mySqlCommand.ExecuteNonQuery();

                    }
                    catch (Exception ex)
                    {
                        return valneviaProduct.SetError(-105, "internal error on update network userID and email " + ex.Message);
                    }
                    finally { mySqlConnection.Close(); }
                    //
                    //autorizzo lo sblocco
                    //
                }
                else
                {
                    //
                    //blocco lo sblocco perchè ho superato la quota di ritrasmissioni con il solito serial number
                    //
                    return valneviaProduct.SetError(-13, "DENIED network duplicate >=" + NUM_MAX_DUPLICATE.ToString());
                }
                // No seat is consumed on a retransmission.
                return valneviaProduct;
            }

            //
            //prendo il numero di attivazioni e vedo quante licenze sono ancora disponibili
            //
            mySqlCommand = new MySqlCommand("select UsersPaid from tbllicenses where LicNo=@LicNo", mySqlConnection);
            // The license row is known to exist from the first lookup, so the -1 default applies
            // only if the column value is null.
            mySqlCommand.Parameters.AddWithValue("@LicNo", valneviaProduct.licenseNumber);
            int UsersPaid = -1;
            try
            {
                mySqlConnection.Open();
                Object o = mySqlCommand.ExecuteScalar();
                if (o != null)
                {
                    UsersPaid = (int)o;
                }
            }
            catch (Exception ex)
            {
                return valneviaProduct.SetError(-106, "internal error on read UsersPaid " + ex.Message);
            }
            finally { mySqlConnection.Close(); }

            mySqlCommand = new MySqlCommand("select UsersActivated from tbllicenses where LicNo=@LicNo", mySqlConnection);
            // UsersActivated is read separately from UsersPaid, and both are compared in memory
            // before any update.
            mySqlCommand.Parameters.AddWithValue("@LicNo", valneviaProduct.licenseNumber);
            int UsersActivated = -1;
            try
            {
                mySqlConnection.Open();
                Object o = mySqlCommand.ExecuteScalar();
                if (o != null)
                {
                    UsersActivated = (int)o;
                }
            }
            catch (Exception ex)
            {
                return valneviaProduct.SetError(-107, "internal error on read UsersActivated " + ex.Message);
            }
            finally { mySqlConnection.Close(); }

            // Example: with UsersPaid 5 and UsersActivated 3, the counter becomes 4 and a
            // tbluserlicense row is inserted.
            if (UsersActivated < UsersPaid)
            {
                //SE IL NUMERO DI ATTIVAZIONI (UsersActivated) È MINORE DELLE LICENZE PAGATE (UsersPaid)
                //POSSO INCREMENTARE UsersActivated
                //AGGIORNO IL DB
                mySqlCommand = new MySqlCommand("UPDATE tbllicenses " +
                                               "SET UsersActivated=@UsersActivated, Email=@email, UserID=@UserID " +
                                               "WHERE LicNo=@LicNo", mySqlConnection);
                // The seat counter is written before the tbluserlicense row, so a failure at the
                // insert returns -109 after the counter has already been raised.
                mySqlCommand.Parameters.AddWithValue("@UsersActivated", UsersActivated + 1);
                mySqlCommand.Parameters.AddWithValue("@email", email);
                mySqlCommand.Parameters.AddWithValue("@UserID", userID);
                mySqlCommand.Parameters.AddWithValue("@LicNo", valneviaProduct.licenseNumber);
                try
                {
                    mySqlConnection.Open();
                    mySqlCommand.ExecuteNonQuery();

                }
                catch (Exception ex)
                {
                    return valneviaProduct.SetError(-108, "internal error on update network userID and email " + ex.Message);
                }
                finally { mySqlConnection.Close(); }


                // This row is what later retransmission checks and
                // verifyWinspiroNetProgramIDforUnlock look for.
                mySqlCommand = new MySqlCommand("INSERT INTO tbluserlicense " +
                                               "(LicNo, UserID, Email, SerNo,DateActivation) " +
                                               "VALUES (@LicNo, @UserID, @Email, @SerNo,now())", mySqlConnection);
                mySqlCommand.Parameters.AddWithValue("@LicNo", valneviaProduct.licenseNumber);
                mySqlCommand.Parameters.AddWithValue("@UserID", userID);
                mySqlCommand.Parameters.AddWithValue("@email", email);
                mySqlCommand.Parameters.AddWithValue("@SerNo", valneviaProduct.serialNumber);
                try
                {
                    mySqlConnection.Open();
                    mySqlCommand.ExecuteNonQuery();

                }
                catch (Exception ex)
                {
                    return valneviaProduct.SetError(-109, "internal error on insert network user license " + ex.Message);
                }
                finally { mySqlConnection.Close(); }

                //
                //ecco il codice giusto
                //
                return valneviaProduct;
            }
            else if (UsersActivated <= UsersPaid * 2)
            {
                //
                //verifica se il numero di attivazioni preso sulla riga dell'utente se sono maggiori del numero di attivazioni previste se < del doppio
                //così al massimo puoi incrementare di 1 per mese se le attivazioni sono del mese precedente fino al raddoppio
                //

                //
                //se siamo qui abbiamo esaurito le attivazioni consentite dal pacchetto, verifichiamo il periodo
                //che siano passati almeno 30 gg dall'ultima attivazione
                //recupero l'ultima DateActivation
                mySqlCommand = new MySqlCommand("select DateActivation from tbluserlicense where LicNo=@LicNo order by DateActivation DESC", mySqlConnection);
                // Reached when UsersActivated is between UsersPaid and twice UsersPaid, inclusive.
                // Example: with UsersPaid 5, counters 5 through 10 qualify, and a counter of 10
                // becomes 11. With ORDER BY DESC, ExecuteScalar returns the newest DateActivation
                // for the license.
                mySqlCommand.Parameters.AddWithValue("@LicNo", valneviaProduct.licenseNumber);
                // Starting at now() means a license with no tbluserlicense rows gives a gap of 0
                // days and is refused with -12.
                DateTime DateActivation=DateTime.Now;
                try
                {
                    mySqlConnection.Open();
                    Object o = mySqlCommand.ExecuteScalar();
                    if (o != null)
                    {
                        DateActivation = (DateTime)o;
                    }
                }
                catch (Exception ex)
                {
                    return valneviaProduct.SetError(-115, "internal error on read DateActivation " + ex.Message);
                }
                finally { mySqlConnection.Close(); }
                // TimeSpan.Days counts whole days only, so a gap of 29 days and 23 hours reads 29
                // and is refused.
                if ((DateTime.Now - DateActivation).Days >= 30)
                {
                    //INCREMENTO UsersActivated
                    //AGGIORNO IL DB
                    mySqlCommand = new MySqlCommand("UPDATE tbllicenses " +
                                                   "SET UsersActivated=@UsersActivated, Email=@email, UserID=@UserID " +
                                                   "WHERE LicNo=@LicNo", mySqlConnection);
                    // The update and insert repeat the within-quota branch and reuse its error
                    // codes, -108 and -109.
                    mySqlCommand.Parameters.AddWithValue("@UsersActivated", UsersActivated + 1);
                    mySqlCommand.Parameters.AddWithValue("@email", email);
                    mySqlCommand.Parameters.AddWithValue("@UserID", userID);
                    mySqlCommand.Parameters.AddWithValue("@LicNo", valneviaProduct.licenseNumber);
                    try
                    {
                        mySqlConnection.Open();
                        mySqlCommand.ExecuteNonQuery();

                    }
                    catch (Exception ex)
                    {
                        return valneviaProduct.SetError(-108, "internal error on update network userID and email " + ex.Message);
                    }
                    finally { mySqlConnection.Close(); }


                    mySqlCommand = new MySqlCommand("INSERT INTO tbluserlicense " +
                                                   "(LicNo, UserID, Email, SerNo,DateActivation) " +
                                                   "VALUES (@LicNo, @UserID, @Email, @SerNo,now())", mySqlConnection);
                    mySqlCommand.Parameters.AddWithValue("@LicNo", valneviaProduct.licenseNumber);
                    mySqlCommand.Parameters.AddWithValue("@UserID", userID);
                    mySqlCommand.Parameters.AddWithValue("@email", email);
                    mySqlCommand.Parameters.AddWithValue("@SerNo", valneviaProduct.serialNumber);
                    try
                    {
                        mySqlConnection.Open();
                        mySqlCommand.ExecuteNonQuery();

                    }
                    catch (Exception ex)
                    {
                        return valneviaProduct.SetError(-109, "internal error on insert network user license " + ex.Message);
                    }
                    finally { mySqlConnection.Close(); }

                    //
                    //ecco il codice giusto
                    //
                    return valneviaProduct;
                }
                else
                {
                    // Fewer than 30 days have passed since the newest activation on this license,
                    // regardless of which user made it.
                    return valneviaProduct.SetError(-12, "DENIED extra license in a month");
                }
                
            }
            else
            {
                // Above twice UsersPaid no further seat is granted, whatever the dates.
                return valneviaProduct.SetError(-11, "DENIED No more licence avalaible");
            }
        }



        //
        //serve per salvare un log di tutte le transazioni che vengono effettuate o fallite...per il debug degli errori
        //
        private ValneviaProduct writeLOG(ValneviaProduct valneviaProduct, string email, int userID, string ipRequestNumber)
        {
            // Logs every outcome of requestAutorizzation, including early email, IP and user
            // rejections. Its return value is what the caller finally receives.
            MySqlConnection mySqlConnection = new MySqlConnection(connectionString_winspiroProUpd);
            MySqlCommand mySqlCommand = new MySqlCommand("INSERT INTO tblicenceslog " +
                                                       "(LOGDate, SerNo, LicNo, email, UserID, Result, IpNumber, IpReqNumber) " +
                                                       "VALUES (now(), @SerNo,@LicNo,@email,@UserID,@result,@IpNumber,@IpReqNumber)", mySqlConnection);
            mySqlCommand.Parameters.AddWithValue("@SerNo", valneviaProduct.serialNumber);
            mySqlCommand.Parameters.AddWithValue("@LicNo", valneviaProduct.licenseNumber);
            mySqlCommand.Parameters.AddWithValue("@email", email);
            mySqlCommand.Parameters.AddWithValue("@UserID", userID);
            // The result column stores whatever errorNumber the product carries after
            // verification.
            mySqlCommand.Parameters.AddWithValue("@result", valneviaProduct.errorNumber);
            // IpNumber is always the literal "DLL", and the caller's address goes into
            // IpReqNumber.
            mySqlCommand.Parameters.AddWithValue("@IpNumber", "DLL");
            mySqlCommand.Parameters.AddWithValue("@IpReqNumber", ipRequestNumber);
            try
            {
                mySqlConnection.Open();
                mySqlCommand.ExecuteNonQuery();

            }
            catch (Exception ex)
            {
                // If logging fails, the caller receives SetError's result with -119 instead of the
                // verifier's outcome, even for a grant that was already written to the database.
                return valneviaProduct.SetError(-119, "internal error on saving LOG " + ex.Message);
            }
            finally { mySqlConnection.Close(); }
            return valneviaProduct;
        }

    }
}
