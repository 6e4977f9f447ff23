#!/usr/bin/env python3
"""Stand-in for the fiscal printer. The printer is a device and is not rebuilt here: this plain
stand-in only lets DatRec's own code run end to end.

It opens a pty, links it at PATH (for example COM1 in DatRec's working folder, the default
PortName) and answers the frames that DatRec sends until it is stopped. It keeps just the state
that a later command reads back. Mono needs serial_pty.so preloaded to open the pty (datrec.sh).

usage: fiscal_printer.py PATH [--model FP-550|NAME] [--status HEX12] [--off] [--slow|--cut|--lose CMD]
  --status  six status bytes (e.g. 200001000000: general error and out of paper) set in every reply
  --off     the printer is switched off: the port is there but nothing answers
  --slow    the reply to command CMD comes 2 seconds late (a report that takes time to print)
  --cut     the reply to command CMD lacks its last bytes (a garbled line)
  --lose    the first reply to command CMD is lost after the command has run
A frame sent again with the same sequence number gets the last reply again and is not run again.
"""
import argparse, datetime, os, re, signal, sys, termios, time, tty
from decimal import Decimal

NUMAR = r'\d+(?:\.\d+)?'
LINIE_VANZARE = re.compile(r'([A-Z])([+-]?)(%s)(?:\*(%s))?(?:#(%s))?(?:([,;])([+-]?%s))?$' % ((NUMAR,) * 4))
FORMAT_DATA = '%d-%m-%y %H:%M:%S'


class Eroare(Exception):
    """A refused command: the (byte, bit) pairs set in the reply, besides general error 0.5."""
    def __init__(self, *biti):
        self.biti = biti


SINTAXA, NEPERMIS, NEACHITAT = (0, 0), (1, 1), (1, 2)


def verifica(conditie, eroare=SINTAXA):
    if not conditie:
        raise Eroare(eroare)


def suma(text):
    verifica(re.fullmatch('[+-]?' + NUMAR, text))
    return Decimal(text)


def bani(valoare):
    return format(valoare, '.2f')


class Imprimanta:
    def __init__(self, model, stare):
        self.fp550 = model == 'FP-550'
        self.model = model
        self.preset = stare
        self.grupe = 'ABCDE' if self.fp550 else 'ABCDEFG'
        self.decalaj = datetime.timedelta(0)
        self.tva = ['0.00'] * (4 if self.fp550 else 7)
        self.cop = ['2', '0', 'RON', '0'] if self.fp550 else ['2', '0', 'RON', '0000000'] + self.tva
        self.cod, self.serie, self.optiuni, self.tipuri = ['', ''], ['0', '', ''], {}, {}
        self.nr_bonuri = self.nr_fiscale = self.nr_z = 0
        self.bon = None          # the open receipt: {'sume': by VAT group, 'platit': paid, 'fiscal': bool}
        self.golire_zi()

    def golire_zi(self):
        self.zi = dict.fromkeys(self.grupe, Decimal(0))
        self.taxa = Decimal(0)
        self.plati = dict.fromkeys('PNCDIJKL', Decimal(0))
        self.intrari = self.iesiri = Decimal(0)

    def octeti_stare(self, biti):
        stare = list(self.preset)
        if self.bon:
            stare[2] |= 0x08 if self.bon['fiscal'] else 0x20
        for octet, bit in biti:
            stare[octet] |= 1 << bit
        return stare

    def raspunde(self, cmd, date):
        """Returns the reply data and the status bytes for one command."""
        try:
            metoda = getattr(self, 'c%d' % cmd, None)
            verifica(metoda, (0, 1))
            return metoda(date), self.octeti_stare(())
        except Eroare as e:
            return '', self.octeti_stare(((0, 5),) + e.biti)
        except (ValueError, IndexError, ArithmeticError):
            return '', self.octeti_stare(((0, 5), SINTAXA))

    def bon_deschis(self, fiscal=True):
        verifica(self.bon and self.bon['fiscal'] == fiscal, NEPERMIS)
        return self.bon

    def total_bon(self):
        return sum(self.bon['sume'].values())

    # status, display, clock
    def c74(self, d):
        return ''

    def c47(self, d):
        return ''
    c35 = c47

    def c62(self, d):
        return (datetime.datetime.now() + self.decalaj).strftime(FORMAT_DATA)

    def c61(self, d):
        self.decalaj = datetime.datetime.strptime(d, FORMAT_DATA) - datetime.datetime.now()
        return ''

    # reports
    def c69(self, d):
        verifica(re.fullmatch('[02]N?', d))
        verifica(not self.bon, NEPERMIS)
        if d[0] == '0':
            self.nr_z += 1
        valori = [bani(self.zi[g]) for g in self.grupe]
        if self.fp550:
            raspuns = [self.nr_z] + valori + [bani(self.taxa)]
        else:
            fara_tva = sum(self.zi[g] * 100 / (100 + Decimal(r)) for g, r in zip(self.grupe, self.tva))
            raspuns = [self.nr_z, bani(fara_tva)] + valori
        if d[0] == '0':
            self.golire_zi()
        return ','.join(str(v) for v in raspuns)

    def c79(self, d):
        inceput, sfirsit = (datetime.datetime.strptime(x, '%d%m%y') for x in d.split(','))
        verifica(inceput <= sfirsit)
        return ''
    c94 = c79

    def c65(self, d):
        valori = [bani(self.zi[g]) for g in self.grupe]
        return ','.join(valori + [bani(self.taxa)] if self.fp550 else valori)

    def c110(self, d):
        return ','.join([bani(self.plati[t]) for t in 'PNDC'] + [str(self.nr_z), str(self.nr_fiscale)])

    def c113(self, d):
        return str(self.nr_bonuri)

    # options kept by the printer
    def c43(self, d):
        verifica(d)
        if d[0] == 'I':
            return self.optiuni.get(d[1:], '')
        self.optiuni[d[0]] = d[1:]
        return 'P'

    def c83(self, d):
        if d == '':
            return ','.join(self.cop)
        campuri = [c.strip() for c in d.split(',')]
        verifica(len(campuri) == (4 if self.fp550 else 11))
        if not self.fp550:
            self.tva = [bani(suma(c)) for c in campuri[4:]]
        self.cop = campuri
        return 'P'

    def c97(self, d):
        return ','.join(self.tva)

    def c96(self, d):
        cote = [suma(c) for c in d.split(',')]
        verifica(len(cote) == 4 and all(0 <= c < 100 for c in cote))
        self.tva = [bani(c) for c in cote]
        return 'P'

    def c99(self, d):
        return ','.join(self.cod)

    def c98(self, d):
        cod, nume = d.split(',', 1)
        verifica(len(cod) == 14)
        self.cod = [cod, nume]
        return 'P'

    def c91(self, d):
        tara, serie, mf = d.split(',')
        verifica(re.fullmatch(r'\d', tara) and len(serie) == 12 and len(mf) == 12)
        self.serie = [tara, serie, mf]
        return 'P'

    def c90(self, d):
        versiune = '1.00 01Jan26 1200,0000'
        tara, serie, mf = self.serie
        if self.fp550:
            return ','.join([versiune, '00000000', tara, serie, mf])
        return ','.join([self.model, versiune, '0000000', serie, mf])

    def c71(self, d):
        return ''

    def c72(self, d):
        verifica(d)
        verifica(self.serie[1], NEPERMIS)
        return 'P'

    def c85(self, d):
        numar, nume = d.split(',', 1)
        verifica(re.fullmatch(r'\d', numar))
        self.tipuri[numar] = nume
        return 'P'

    # cash drawer
    def c106(self, d):
        return ''

    def c70(self, d):
        valoare = suma(d)
        numerar = self.plati['P'] + self.intrari - self.iesiri
        if numerar + valoare < 0:
            return 'F,%s,%s,%s' % (bani(numerar), bani(self.intrari), bani(self.iesiri))
        if valoare >= 0:
            self.intrari += valoare
        else:
            self.iesiri -= valoare
        return 'P,%s,%s,%s' % (bani(numerar + valoare), bani(self.intrari), bani(self.iesiri))

    # fiscal receipt
    def c48(self, d):
        operator, parola, casa = d.split(',')
        verifica(not self.bon, NEPERMIS)
        verifica(parola == ('0000' if self.fp550 else '1'), NEPERMIS)
        self.bon = {'sume': dict.fromkeys(self.grupe, Decimal(0)), 'platit': Decimal(0), 'fiscal': True}
        return '%d,%d' % (self.nr_bonuri, self.nr_fiscale)

    def c49(self, d):
        bon = self.bon_deschis()
        nume, vinzare = d.rsplit('\t', 1)
        m = LINIE_VANZARE.match(vinzare)
        verifica(m and m.group(1) in self.grupe and (self.fp550 or not m.group(5)))
        grupa, semn, pret, cantitate, taxa, tip, reducere = m.groups()
        valoare = Decimal(semn + pret) * Decimal(cantitate or 1)
        if tip == ',':
            valoare += valoare * Decimal(reducere) / 100
        elif tip == ';':
            valoare += Decimal(reducere)
        bon['sume'][grupa] += valoare.quantize(Decimal('0.01'))
        if taxa:
            self.taxa += Decimal(taxa)
        return 'P'

    def c54(self, d):
        self.bon_deschis()
        return ''

    def c51(self, d):
        bon = self.bon_deschis()
        m = re.fullmatch(r'[01][01](?:([,;])([+-]?%s))?' % NUMAR, d)
        verifica(m)
        total = self.total_bon()
        if m.group(1) and total:
            nou = total + (total * Decimal(m.group(2)) / 100 if m.group(1) == ',' else Decimal(m.group(2)))
            for g in bon['sume']:
                bon['sume'][g] = (bon['sume'][g] * nou / total).quantize(Decimal('0.01'))
        return bani(self.total_bon())

    def c53(self, d):
        bon = self.bon_deschis()
        plata = re.fullmatch(r'([PNCDIJKL]?)([+-]?%s)?' % NUMAR, d.rsplit('\t', 1)[1])
        verifica(plata)
        rest = self.total_bon() - bon['platit']
        valoare = Decimal(plata.group(2)) if plata.group(2) else rest
        bon['platit'] += valoare
        self.plati[plata.group(1) or 'P'] += min(valoare, rest)
        if valoare >= rest:
            return 'R' + bani(valoare - rest)
        return 'D' + bani(rest - valoare)

    def c56(self, d):
        bon = self.bon_deschis()
        verifica(bon['platit'] >= self.total_bon(), NEACHITAT)
        for g, v in bon['sume'].items():
            self.zi[g] += v
        self.bon = None
        self.nr_bonuri += 1
        self.nr_fiscale += 1
        return '%d,%d' % (self.nr_bonuri, self.nr_fiscale)

    def c60(self, d):
        self.bon_deschis()
        self.bon = None
        return ''

    def c109(self, d):
        verifica(self.nr_fiscale, NEPERMIS)
        return ''

    # non-fiscal receipt
    def c38(self, d):
        verifica(not self.bon, NEPERMIS)
        self.bon = {'sume': {}, 'fiscal': False}
        return str(self.nr_bonuri + 1)

    def c42(self, d):
        self.bon_deschis(False)
        return ''

    def c39(self, d):
        self.bon_deschis(False)
        self.bon = None
        self.nr_bonuri += 1
        return '%d,%d' % (self.nr_bonuri, self.nr_fiscale)


def cadru(seq, cmd, date, stare):
    """Reply frame: 01 LEN SEQ CMD data 04 S0..S5 05 BCC(4 nibbles + 0x30) 03."""
    corp = bytes([0x20 + 11 + len(date), seq, cmd]) + date + b'\x04' + bytes(stare) + b'\x05'
    s = sum(corp)
    return b'\x01' + corp + bytes(0x30 + (s >> k & 15) for k in (12, 8, 4, 0)) + b'\x03'


def cadru_valid(c):
    s = sum(c[1:-5])
    return c[-1] == 3 and c[-6] == 5 and c[-5:-1] == bytes(0x30 + (s >> k & 15) for k in (12, 8, 4, 0))


def main():
    p = argparse.ArgumentParser(description='Fiscal printer stand-in on a pty.')
    p.add_argument('path')
    p.add_argument('--model', default='FP-550')
    p.add_argument('--status', default='000000000000')
    p.add_argument('--off', action='store_true')
    for fault in ('--slow', '--cut', '--lose'):
        p.add_argument(fault, type=int)
    a = p.parse_args()
    imprimanta = Imprimanta(a.model, bytes.fromhex(a.status))
    master, slave = os.openpty()
    # Raw mode, so that nothing is echoed back; the slave stays open here between runs of DatRec.
    tty.setraw(slave)
    if os.path.lexists(a.path):
        os.remove(a.path)
    os.symlink(os.ttyname(slave), a.path)
    signal.signal(signal.SIGTERM, lambda *x: sys.exit(0))
    tampon, ultim = b'', (None, None)
    try:
        while True:
            tampon += os.read(master, 4096)
            while True:
                start = tampon.find(b'\x01')
                tampon = tampon[start:] if start >= 0 else b''
                if len(tampon) < 2 or len(tampon) < tampon[1] - 0x20 + 6:
                    break
                c, tampon = tampon[:tampon[1] - 0x20 + 6], tampon[tampon[1] - 0x20 + 6:]
                if a.off or not cadru_valid(c):
                    continue
                if c != ultim[0]:
                    date, stare = imprimanta.raspunde(c[3], c[4:-6].decode('latin-1'))
                    ultim = (c, cadru(c[2], c[3], date.encode('latin-1'), stare))
                    if c[3] == a.lose:
                        a.lose = None
                        continue
                # A reply that the program never read (DRAWER does not wait) must not reach the next run.
                termios.tcflush(slave, termios.TCIFLUSH)
                if c[3] == a.slow:
                    time.sleep(2)
                os.write(master, ultim[1][:-3] if c[3] == a.cut else ultim[1])
    finally:
        if os.path.islink(a.path):
            os.remove(a.path)


if __name__ == '__main__':
    main()
