using System;
using System.Linq;

using Melvitia.CommunicationLibrary.Configurations;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.Exceptions.DevComm;
using Melvitia.CommunicationLibrary;
using Melvitia.ServiceUtils;

namespace Melvitia.CommunicationLibrary.PhysicalLayer
{
    /// <summary>
    /// Base for every physical link: checks arguments, retries open, logs traffic and applies new
    /// connection parameters; subclasses supply the Internal* operations.
    /// </summary>
    public abstract class Communication : IDisposable
    {
        /// <summary>
        /// Aktualni typ rozhrani a jeho pametry
        /// </summary>
        protected ConnectionIdent currentConnIdent;
        /// <summary>
        /// Časové limity pro práci s fyzikální vrstvou.
        /// </summary>
        protected PhysicalLayerTimeouts timeouts;

        /// <summary>
        /// Tells whether two connection parameter sets differ in fields that need the link closed
        /// before they change.
        /// </summary>
        private IntfEqualityComparer intfEqC = new IntfEqualityComparer();


        #region Abstract Part

        /// <summary>
        /// Sirka vnitrniho bufferu, nemusi platit, ovsem je potreba pro nastaveni ctecho bufferu, aby se cetla v jednom bloku.
        /// </summary>
        public abstract int ReadBufferSize { get; }
        /// <summary>
        /// Uživatelská implementace Dispose, která uvolní zdroje.
        /// </summary>
        public abstract void Dispose();
        /// <summary>
        /// Testuje, zda je komunikační rozhraní otevřeno.
        /// </summary>
        /// <exception cref="InvalidOperationException">Komunikační parametry nebyly nastaveny..</exception>
        protected abstract bool InternalIsOpen();
        /// <summary>
        /// Uživatelská implementace, která otevře komuniikační rozhraní.
        /// </summary>
        /// <exception cref="InvalidOperationException">Komunikační parametry nebyly nastaveny..</exception>
        /// <exception cref="DevCommFailOpenException">Některé falešné/neznámé parametry komunikace.</exception>
        protected abstract void InternalOpen();
        /// <summary>
        /// Uživatelská implementace, která uzavře komuniikační rozhraní.
        /// </summary>
        /// <exception cref="InvalidOperationException">Komunikační parametry nebyly nastaveny..</exception>
        /// <exception cref="DevCommFailCloseException">Falešná komunikace při zavření.</exception>
        protected abstract void InternalClose();
        /// <summary>
        /// Zapíše do rozhraní count bytů od offsetu z pole buffer.
        /// </summary>
        /// <param name="buffer">Pole s náránem k zapsání</param>
        /// <param name="offset">Offset pole buffer</param>
        /// <param name="count">Počet prvků k zápisu</param>
        /// <exception cref="InvalidOperationException">Komunikační parametry nebyly nastaveny., Komunikační rozhraní je uzavřeno.</exception>
        /// <exception cref="ArgumentNullException">Pole buffer není nastavené.</exception>
        /// <exception cref="ArgumentOutOfRangeException">Proměnná offset nebo count je negativní.</exception>
        /// <exception cref="ArgumentException">Pole buffer nemá dostatečnou velikost, pro uložení offset + count prvků.</exception>
        /// <exception cref="DevCommFailWriteException">Falešná komunikace při zápisu.</exception>
        protected abstract void InternalWrite(byte[] buffer, int offset, int count);
        /// <summary>
        /// Načítá count bytů do pole buffer od offsetu ze rozhraní. Funkce nemusí načíst count bytů.
        /// </summary>
        /// <param name="buffer">Pole s náránem k zapsání</param>
        /// <param name="offset">Offset pole buffer</param>
        /// <param name="count">Počet prvků k načtení</param>
        /// <returns>Skutečný počet načtených prvků, může být i nula.</returns>
        /// <exception cref="InvalidOperationException">Komunikační parametry nebyly nastaveny., Komunikační rozhraní je uzavřeno.</exception>
        /// <exception cref="ArgumentNullException">Pole buffer není nastavené.</exception>
        /// <exception cref="ArgumentOutOfRangeException">Proměnná offset nebo count je negativní.</exception>
        /// <exception cref="ArgumentException">Pole buffer nemá dostatečnou velikost, pro uložení offset + count prvků.</exception>
        /// <exception cref="DevCommFailReadException">Falešná komunikace při čtení.</exception>
        protected abstract int InternalRead(byte[] buffer, int offset, int count);
        /// <summary>
        /// Uživaetlská implementace funkce GetConnectionIdentType, vrací typ parametrů spojení rozhraní, které je podporováno.
        /// </summary>
        protected abstract Type GetConnectionIdentType();

        #endregion

        public Communication(PhysicalLayerTimeouts timeouts)
        {
            currentConnIdent = null;
            this.timeouts = timeouts;
        }

        /// <summary>
        /// Testuje, zda je komunikační rozhraní otevřeno.
        /// </summary>
        /// <exception cref="InvalidOperationException">Komunikační parametry nebyly nastaveny..</exception>
        public bool IsOpen()
        {
            // Every public operation requires SetCommunicationParam to have been called first,
            // otherwise InvalidOperationException.
            this.CheckCommParsSet();

            return InternalIsOpen();
        }

        /// <summary>
        /// Otevře komuniikační rozhraní.
        /// </summary>
        /// <exception cref="InvalidOperationException">Komunikační parametry nebyly nastaveny..</exception>
        /// <exception cref="DevCommFailOpenException">Některé falešné/neznámé parametry komunikace.</exception>
        public void Open()
        {
            this.CheckCommParsSet();

            int counter = 0;
            bool isOK = false;

            // Tries InternalOpen up to OpenCommMaxAttempts times, waiting
            // OpenCommWaitBeforeNextAttempt between tries; e.g. with 3 attempts the third failure
            // throws FailOpen wrapping that last exception.
            while (!isOK)
            {
                try
                {
                    InternalOpen();
                    isOK = true;
                }
                catch (Exception e)
                {
                    counter++;
                    // A maximum of 0 or 1 still allows exactly one attempt, because the check
                    // comes after the first failure.
                    if (counter >= timeouts.OpenCommMaxAttempts)
                    {
                        throw DevCommException.Create(string.Format(
                            "Attemping to open communication interface interrupted after ({0}) attempt(s).",
                            counter), e, DevCommErrorEnum.FailOpen);
                    }
                    else
                    {
                        System.Threading.Thread.Sleep(timeouts.OpenCommWaitBeforeNextAttempt);
                    }
                }
            }
        }

        /// <summary>
        /// Uzavře komuniikační rozhraní.
        /// </summary>
        /// <exception cref="InvalidOperationException">Komunikační parametry nebyly nastaveny..</exception>
        /// <exception cref="DevCommFailCloseException">Falešná komunikace při zavření.</exception>
        public void Close()
        {
            this.CheckCommParsSet();

            try
            {
                InternalClose();
            }
            catch (Exception ex)
            {
                // Any failure while closing is wrapped as a FailClose DevCommException.
                throw DevCommException.Create(ex, DevCommErrorEnum.FailClose);
            }
        }

        /// <summary>
        /// Resetuje comm interface, tim ze jej zavre a znova otevre.
        /// </summary>
        public void Reset()
        {
            // Closing only when open avoids closing an already closed port.
            if (this.IsOpen())
            {
                this.Close();
            }

            this.Open();
        }

        /// <summary>
        /// Zapíše do rozhraní count bytů od offsetu z pole buffer.
        /// </summary>
        /// <param name="buffer">Pole s náránem k zapsání</param>
        /// <param name="offset">Offset pole buffer</param>
        /// <param name="count">Počet prvků k zápisu</param>
        /// <exception cref="InvalidOperationException">Komunikační parametry nebyly nastaveny., Komunikační rozhraní je uzavřeno.</exception>
        /// <exception cref="ArgumentNullException">Pole buffer není nastavené.</exception>
        /// <exception cref="ArgumentOutOfRangeException">Proměnná offset nebo count je negativní.</exception>
        /// <exception cref="ArgumentException">Pole buffer nemá dostatečnou velikost, pro uložení offset + count prvků.</exception>
        /// <exception cref="DevCommFailWriteException">Falešná komunikace při zápisu.</exception>
        public void Write(byte[] buffer, int offset, int count)
        {
            this.CheckCommParsSet();

            if (!this.IsOpen())
            {
                throw new InvalidOperationException("Interface is closed.");
            }

            if (buffer == null)
            {
                throw new ArgumentNullException("Parameter buffer is null.");
            }

            if (offset < 0)
            {
                throw new ArgumentOutOfRangeException("Parameter offset is negative.");
            }

            if (count < 0)
            {
                throw new ArgumentOutOfRangeException("Parameter count is negative.");
            }

            // Written as a subtraction so offset + count cannot overflow; e.g. length 10, offset 8
            // allows count up to 2.
            if (buffer.Length - offset < count)
            {
                throw new ArgumentException("Buffer is not enought large to store count bytes from offset.");
            }

            CommunicationLog.Append(LogTypeEnum.Info,
                string.Format("Communication.Write: Before calling InternalWrite: buffer.length = {0}, offset = {1}, count = {2}",
                    buffer.Length, offset, count));

            InternalWrite(buffer, offset, count);

            // Logs the whole buffer and its full length, not only the count bytes from offset that
            // were sent.
            CommunicationLog.AppendData(
                string.Format("Communication.Write: After calling InternalWrite: write bytes count: {0}",
                                buffer.Length), buffer);
        }

        /// <summary>
        /// Načítá count bytů do pole buffer od offsetu ze rozhraní. Funkce nemusí načíst count bytů.
        /// </summary>
        /// <param name="buffer">Pole s náránem k zapsání</param>
        /// <param name="offset">Offset pole buffer</param>
        /// <param name="count">Počet prvků k načtení</param>
        /// <returns>Skutečný počet načtených prvků, může být i nula.</returns>
        /// <exception cref="InvalidOperationException">Komunikační parametry nebyly nastaveny., Komunikační rozhraní je uzavřeno.</exception>
        /// <exception cref="ArgumentNullException">Pole buffer není nastavené.</exception>
        /// <exception cref="ArgumentOutOfRangeException">Proměnná offset nebo count je negativní.</exception>
        /// <exception cref="ArgumentException">Pole buffer nemá dostatečnou velikost, pro uložení offset + count prvků.</exception>
        /// <exception cref="DevCommFailReadException">Falešná komunikace při čtení.</exception>
        public int Read(byte[] buffer, int offset, int count)
        {
            this.CheckCommParsSet();

            if (!this.IsOpen())
            {
                throw new InvalidOperationException("Interface is closed.");
            }

            if (buffer == null)
            {
                throw new ArgumentNullException("Parameter buffer is null.");
            }

            if (offset < 0)
            {
                throw new ArgumentOutOfRangeException("Parameter offset is negative.");
            }

            if (count < 0)
            {
                throw new ArgumentOutOfRangeException("Parameter count is negative.");
            }

            if (buffer.Length - offset < count)
            {
                throw new ArgumentException("Buffer is not enought large to store count bytes from offset.");
            }

            CommunicationLog.Append(LogTypeEnum.Info,
                string.Format("Communication.Read: Before calling InternalRead: buffer.length = {0}, offset = {1}, count = {2}",
                    buffer.Length, offset, count));

            int recCount = this.InternalRead(buffer, offset, count);

            // Copies just the received bytes so the log shows what was read, not the rest of the
            // caller's buffer.
            byte[] retBuff = new byte[recCount];

            Array.Copy(buffer, offset, retBuff, 0, recCount);

            CommunicationLog.Append(LogTypeEnum.Info,
                string.Format("Communication.Read: After calling InternalRead: read bytes count: {0}", recCount));
            
            CommunicationLog.AppendData(
                string.Format("Communication.Read: After calling InternalRead: read bytes count: {0}", recCount), retBuff);

            return recCount;
        }

        /// <summary>
        /// Nastavení typu rozhraní. Je-li rozhraní otevřeno a platné nové parametry jsou jiné, pak je rozhraní uzavřeno.
        /// </summary>
        /// <param name="newConnIdent">Typ a parametry nového rozhraní</param>
        /// <exception cref="ArgumentNullException">Typ nového parametru je null.</exception>
        /// <exception cref="ArgumentException">Nový parametr není správného typu.</exception>
        public void SetCommunicationParam(ConnectionIdent newConnIdent)
        {
            if (newConnIdent == null)
            {
                throw new ArgumentNullException("ConnectionIdent must not be null.");
            }

            // Exact type match is required; a subclass of the expected parameter type is rejected
            // too.
            if (newConnIdent.GetType() != GetConnectionIdentType())
            {
                throw new ArgumentException("ConnectionIdent is of illegal type");
            }

            // Setting equal parameters again does nothing, so an open link is not disturbed.
            if (currentConnIdent != null && currentConnIdent.Equals(newConnIdent))
            {
                return;
            }

            // The subclass check runs before anything is stored, so rejected parameters leave the
            // current state unchanged.
            this.CheckNewConnIdent(newConnIdent);

            if (currentConnIdent == null)
            {
                // Stored as a clone so later changes to the caller's object do not change the live
                // settings.
                currentConnIdent = (ConnectionIdent)newConnIdent.Clone();

                this.ApplyNewConnIdentClosedCommNeeded();
                this.ApplyNewConnIdent();

                return;
            }

            // True when a field that can only change on a closed link differs; the link is then
            // closed and left closed, it is not reopened.
            bool commParIsClosedCommNeededPrev = !this.intfEqC.Equals(this.currentConnIdent, newConnIdent);

            if (commParIsClosedCommNeededPrev && this.IsOpen())
            {
                this.Close();
            }

            currentConnIdent = (ConnectionIdent)newConnIdent.Clone();

            if (commParIsClosedCommNeededPrev)
            {
                // Runs after the new parameters are stored, since the overrides read
                // currentConnIdent.
                this.ApplyNewConnIdentClosedCommNeeded();
            }

            this.ApplyNewConnIdent();
        }

        /// <summary>
        /// Difference of two tick counts in milliseconds; a negative result, as after the tick
        /// counter wraps, is reported as Int32.MaxValue so a timeout check treats it as expired.
        /// </summary>
        public static Int32 GetElapsedTime(Int32 currentTickCount, Int32 startTickCount)
        {
            Int32 ret = currentTickCount - startTickCount;

            if (ret < 0)
            {
                return Int32.MaxValue;
            }
            else
            {
                return ret;
            }
        }

        /// <summary>
        /// Uživatelská implementace, která testuje na nově nastavované parametry. Pokud mají ošetřit, ošetří (yhodí vyjimku ArgumentException)
        /// </summary>
        /// <param name="newConnIdent">Parametry nového rozhraní</param>
        protected virtual void CheckNewConnIdent(ConnectionIdent newConnIdent)
        {
        }

        /// <summary>
        /// Uživatelská implementace, která se volá v SetCommunicationParam po té co se nově nastaví nový kokunikační typ a jeho parametry,
        /// kromě takových které lze změnit bez nutnosti zavřít communication interface.
        /// </summary>
        protected virtual void ApplyNewConnIdentClosedCommNeeded()
        {            
        }

        /// <summary>
        /// Uživatelská implementace, která se volá v SetCommunicationParam po té co se nově nastaví nový kokunikační typ a jeho parametry
        /// a všechny jeho parametry, jejichž modifikace vyžaduje uzavření a znovuotevření communication interface.
        /// </summary>
        protected virtual void ApplyNewConnIdent()
        {            
        }

        protected void CheckCommParsSet()
        {
            if (currentConnIdent == null)
            {
                throw new InvalidOperationException("Communication parameters was not set yet.");
            }
        }


    }
}
