/* Stand-in for the vendor's RSADll.dll (EncryptRSA / DecryptRSA on UTF-16 strings). The vendor's
 * key cannot be had: both functions copy their input to the output, except that EncryptRSA writes
 * each character outside ASCII (and '\') as \uXXXX and DecryptRSA reads that back, so the text
 * stays ASCII as the .tgl file layout (one byte per character) needs. Both return the length the
 * output needs, counting the terminator. */
#include <stdint.h>

static int put(uint16_t *out, int size, int n, uint16_t c)
{
    if (out && n < size - 1)
        out[n] = c;
    return n + 1;
}

static int finish(uint16_t *out, int size, int n)
{
    if (out && size > 0)
        out[n < size - 1 ? n : size - 1] = 0;
    return n + 1;
}

int EncryptRSA(const uint16_t *in, uint16_t *out, int size)
{
    static const char hex[] = "0123456789ABCDEF";
    int n = 0, k;
    for (; in && *in; in++) {
        if (*in < 0x80 && *in != '\\') {
            n = put(out, size, n, *in);
            continue;
        }
        n = put(out, size, n, '\\');
        n = put(out, size, n, 'u');
        for (k = 12; k >= 0; k -= 4)
            n = put(out, size, n, hex[(*in >> k) & 15]);
    }
    return finish(out, size, n);
}

static int hexval(uint16_t c)
{
    return c >= '0' && c <= '9' ? c - '0' : c >= 'A' && c <= 'F' ? c - 'A' + 10 : c >= 'a' && c <= 'f' ? c - 'a' + 10 : -1;
}

int DecryptRSA(const uint16_t *in, uint16_t *out, int size)
{
    int n = 0, k, v, c;
    for (; in && *in; in++) {
        if (in[0] == '\\' && in[1] == 'u') {
            for (v = 0, k = 2; k < 6 && (c = hexval(in[k])) >= 0; k++)
                v = v * 16 + c;
            if (k == 6) {
                n = put(out, size, n, (uint16_t)v);
                in += 5;
                continue;
            }
        }
        n = put(out, size, n, *in);
    }
    return finish(out, size, n);
}
